/*
 * Identifies a connection by ID, grid line pair and elevation, carrying no geometry or members.
 */
namespace UniversalTools.Models.GridMatching
{
    public class NotAppliedConnection
    {
        public string ConnectionID { get; set; }
        public string GridLine1 { get; set; }
        public string GridLine2 { get; set; }
        public string Elevation { get; set; }
    }
}
