/*
 * Collects per-building round-trip results; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace UniversalTools.Models.QA
{
    public class RoundTripResult
    {
        public List<RoundTripBuilding> Buildings { get; set; }

        public RoundTripResult()
        {
            Buildings = new List<RoundTripBuilding>();
        }
    }
}
