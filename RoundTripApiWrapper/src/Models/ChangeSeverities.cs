/*
 * Ranks change severities from 1 upward, so Info is 1, Warning 2 and Error 3.
 */
namespace RoundTripApiWrapper.Models
{
    public enum ChangeSeverities
    {
        Info = 1,
        Warning,
        Error,
    }
}
