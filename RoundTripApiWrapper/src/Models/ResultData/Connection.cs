using System.Collections.Generic;

namespace RoundTripApiWrapper.Models.ResultData
{
    /// <summary>
    /// One connection in a building, with the differences found for it.
    /// </summary>
    public class Connection
    {
        public string ConnectionID { get; set; }
        public bool IsApplied { get; set; }
        public bool HasBeenDuplicated { get; set; }
        public bool HasStandardAlignment { get; set; }
        public string XmlLocationFloor { get; set; }
        public string ModelLocationFloor { get; set; }
        public string DetailerNotes { get; set; }
        public List<RoundTripChange> Differences { get; set; }
        /// <summary>
        /// A simple helper method to quickly scan if any of the changes are found to be of the `Error` category level.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                // Null Differences is treated as no differences, so both flags read false instead
                // of throwing.
                if (Differences != null)
                {
                    // Only Error-level differences count; a list with only Warnings leaves this
                    // false.
                    return Differences.Exists(d => d.Severity == ChangeSeverities.Error);
                }
                return false;
            }
        }
        /// <summary>
        /// A simple helper method to quickly scan if any of the changes are found to be of the `Warning` category level.
        /// </summary>
        public bool HasWarnings
        {
            get
            {
                if (Differences != null)
                {
                    // Independent of HasErrors: a connection can report both.
                    return Differences.Exists(d => d.Severity == ChangeSeverities.Warning);
                }
                return false;
            }
        }
    }
}
