/*
 * Groups the connection results reported for one named building.
 */
using System.Collections.Generic;

namespace RoundTripApiWrapper.Models.ResultData
{
    public class Building
    {
        public string Name { get; set; }
        public List<Connection> Connections { get; set; }
    }
}
