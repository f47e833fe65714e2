/*
 * Records a connection that could not be handled: its building, grid lines, elevation and the
 * reason.
 */
namespace UniversalTools.Models
{
    public class UnsupportedConnection
    {
        public string Building { get; set; }
        public string GridLine1 { get; set; }
        public string GridLine2 { get; set; }
        public string Elevation { get; set; }
        public string Reason { get; set; }

        public UnsupportedConnection() { }
    }
}
