/*
 * Records a connection ID with a location and whether it is the original one.
 */
using Ellevex.Common.Models;

namespace UniversalTools.Models 
{
    public class ScanFinding
    {
        public string ConnectionID { get; set; }
        public Location Location   { get; set; }
        public bool IsAtOrigLocation { get; set; }
    }
}
