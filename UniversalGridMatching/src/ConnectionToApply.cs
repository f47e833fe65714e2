/*
 * Data for one matched connection, serialized to JSON, naming its connection, primary column,
 * secondary third-party IDs and building.
 */
using System.Collections.Generic;

namespace UniversalGridMatching
{
    public class ConnectionToApply
    {
        public string ConnectionID { set; get; }

        public string ColumnID { set; get; }

        public List<string> SecondaryIDs { set; get; }
        
        public int BuildingIndex { set; get; }
    }
}
