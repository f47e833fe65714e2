using Newtonsoft.Json;

namespace ConnectionShim {
    public class SDS2AngleInfoDataItem {

        /// <summary>
        /// AngleID's are currently read out of Describe Output, but we need to add them manually for design.
        /// </summary>
        [JsonProperty(Order = -9)]
        public int AngleID { get; set; }
        [JsonProperty(Order = -8)]
        public double RequiredRotation { get; set; }
        [JsonProperty(Order = -6)]
        public bool IsFlipped { get; set; }
        [JsonProperty(Order = -5)]
        public bool IsVertical { get; set; }

        /// <summary>
        /// Copies the computed rotation, flip and vertical flag from the angle and attaches the ID
        /// supplied by the caller.
        /// </summary>
        public SDS2AngleInfoDataItem(SDS2AngleInfo info, int angleID) {
            AngleID = angleID;
            RequiredRotation = info.RequiredRotation;
            IsFlipped = info.IsFlipped;
            IsVertical = info.IsVertical;
        }
        /// <summary>
        /// Parameterless constructor lets Json.NET build the item during deserialization.
        /// </summary>
        [JsonConstructor]
        public SDS2AngleInfoDataItem() { }
    }
}
