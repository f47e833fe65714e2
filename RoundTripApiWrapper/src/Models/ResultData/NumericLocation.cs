/*
 * Holds decimal X, Y and Z coordinates for a result location.
 */
namespace RoundTripApiWrapper.Models.ResultData
{
    public class NumericLocation
    {
        public decimal X { get; set; }
        public decimal Y { get; set; }
        public decimal Z { get; set; }
    }
}
