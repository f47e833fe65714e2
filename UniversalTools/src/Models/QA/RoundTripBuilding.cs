/*
 * Names a building and holds its RoundTripItem entries, starting with an empty list.
 */
using System.Collections.Generic;
namespace UniversalTools.Models.QA
{
    public class RoundTripBuilding
    {
        public string Name { get; set; }
        public List<RoundTripItem> Items { get; set; } = new List<RoundTripItem>();

    }

 
}
