/*
 * Places a result by two grid line names and an elevation, with numeric coordinates beside them.
 */
namespace RoundTripApiWrapper.Models.ResultData
{
    public class Location
    {
        public string GridLine1 { get; set; }
        public string GridLine2 { get; set; }
        public string Elevation { get; set; }
        public NumericLocation NumericLocation { get; set; }
    }
}
