namespace RoundTripApiWrapper.Models
{
    /// <summary>
    /// An enum which represents the status of the event returned after validations on the round trip redline comparison process.
    /// With the exception of `Success`, the following statuses are considered errors (which do cause the comparison to stop)!
    /// </summary>
    public enum StatusCodes
    {
        /// <summary>
        /// Used by this client for transport or upload failures as well as server-reported ones.
        /// </summary>
        Exception             = -1,
        Success               = 0,
        /// <summary>
        /// Members after Success take 1 to 7 in declaration order; reordering changes the values
        /// matched against server JSON.
        /// </summary>
        MissingFiles                , // if nothing has been submitted to be compared
        MissingOriginalFile         , // if a revised file has been submitted, but the original file isn't stored in the system
        MissingUpdatedFile          , // if an original file has been submitted, but the revised file isn't present to be compared
        FileVersionMismatch         , // an XML file version was provided, and no match was found
        DrawingVersionMismatch      , // a Drawing version was provided, but no match was found
        ProjectNumberMismatch       , // a ProjectNumber was provided, but did not match what the API currently had stored in the system
        TransmittalNumberMismatch   , // an Original TransmittalNumber was provided, but no match was found
    }
}
