/*
 * Holds the Message read from the JSON body of a non-200 API response.
 */
namespace RoundTripApiWrapper.Models
{
    public class RoundTripErrorMessage
    {
        public string Message { get; set; }
    }
}
