/*
 * Describes one detected difference as an old and new value, with read-only views of its severity.
 */
namespace RoundTripApiWrapper.Models
{
    public class RoundTripChange
    {
        public ChangeSeverities Severity { get; set; }
        /// <summary>
        /// The weight is the enum's number, so Warning gives 2; the name gives the member text,
        /// such as "Warning".
        /// </summary>
        public int SeverityWeight { get { return (int)Severity; } }
        public string SeverityName { get { return Severity.ToString(); } }
        public string Name { get; set; }
        public string SpecificPath { get; set; }
        public string GenericPath { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string BeamOrder { get; set; }
    }
}
