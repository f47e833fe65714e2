using RoundTripApiWrapper.Models.ResultData;
using System.Collections.Generic;

namespace RoundTripApiWrapper.Models
{
    /// <summary>
    /// A structured object that represent the results of a round trip redline comparison.
    /// </summary>
    public class RoundTripResult
    {
        /// <summary>
        /// A bool value for if the comparison was successful and without any major issues.
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// A StatusCodes enum which informs the event that resulted in the returned status.
        /// </summary>
        public StatusCodes StatusCode { get; set; }
        /// <summary>
        /// A string which has additional information regarding the results of the comparison process.
        /// </summary>
        public string StatusMessage { get; set; }
        /// <summary>
        /// A string that represents the version number of the updated/revised file pulled from the xml.
        /// </summary>
        public string FileVersion { get; set; }
        /// <summary>
        /// A string that represents the project number of the updated/revised file pulled from the xml.
        /// </summary>
        public string ProjectNumber { get; set; }
        /// <summary>
        /// A string that represents the drawing version of the updated/revised file pulled from the xml.
        /// </summary>
        public string DrawingVersion { get; set; }
        /// <summary>
        /// A string that represents the original transmittal number of the updated/revised file pulled from the xml.
        /// </summary>
        public string OriginalTransmittalNumber { get; set; }
        /// <summary>
        /// A string that represents the updated transmittal number of the updated/revised file pulled from the xml.
        /// Should be 1 number greater than the previous original transmittal.
        /// </summary>
        public string UpdatedTransmittalNumber { get; set; }
        /// <summary>
        /// The buildings section will hold the building connection sections in the results for a Round Trip file.
        /// </summary>
        public List<Building> Buildings { get; set; }
    }
}
