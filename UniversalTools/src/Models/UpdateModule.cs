
/*
 * Outcome codes for an update attempt and a version comparison.
 */
namespace UniversalTools.Models
{
    public enum UpdateResult
    {
        Success, Error
    }

    public enum VersionCheckResult
    {
        SameVersion, DifferentVersion, Error
    }
}
