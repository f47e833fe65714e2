/*
 * Lists command kinds; None is value zero, the enum's default.
 */
namespace ConnectionShim {
    public enum Commands {
        None,
        CreateConnection, UpdateMetaData, FreeConnection
    }
}
