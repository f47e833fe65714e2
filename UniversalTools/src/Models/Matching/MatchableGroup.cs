/*
 * Names a group of MatchableItem entries; Items starts as an empty list rather than null.
 */
using System.Collections.Generic;

namespace UniversalTools.Models.Matching
{
    public class MatchableGroup
    {
        public string Name { get; set; }
        public List<MatchableItem> Items { get; set; } = new List<MatchableItem>();
    }
}
