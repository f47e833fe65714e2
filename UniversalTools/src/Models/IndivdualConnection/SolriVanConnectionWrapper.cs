/*
 * Pairs a dynamically typed connection object with the index of the building it belongs to.
 */
namespace UniversalTools.Models.IndivdualConnection
{
    public class SolriVanConnectionWrapper
    {
        public SolriVanConnectionWrapper(int index, dynamic spc)
        {
            BuildingIndex = index;
            SolriVanConnection = spc;
        }

        public int BuildingIndex { get; set; }
        public dynamic SolriVanConnection { get; set; }
    }
}
