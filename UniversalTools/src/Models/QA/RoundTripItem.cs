/*
 * Result of a round-trip check for one connection: flags for applied, duplication, warnings,
 * errors and standard alignment, the floor location from the XML and from the model, detailer
 * notes and the list of differences.
 */
using System.Collections.Generic;

namespace UniversalTools.Models.QA
{
    public class RoundTripItem
    {
        public int ID { get; set; }
        public string ConnectionID { get; set; }
        public bool HasBeenApplied { get; set; }
        public bool HasNotBeenDuplicated { get; set; }
        public string XmlLocationFloor { get; set; }
        public string ModelLocationFloor { get; set; }
        public List<RoundTripApiWrapper.Models.RoundTripChange> Differences { get; set; }
        public bool HasDifferences
        {
            get
            {
                // A null Differences list gives false, because a null count compared with 0 is
                // false.
                return Differences?.Count > 0;
            }
        }
        public bool HasWarnings { get; set; }
        public bool HasErrors { get; set; }
        public bool HasStandardAlignment { get; set; }
        public string DetailerNotes { get; set; }

        public RoundTripItem()
        { }
    }
}
