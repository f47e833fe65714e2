/*
 * Holds the contents of data.json: one primary shape and its secondary shapes.
 */
using UniversalTools.Models.IndivdualConnection;
using System.Collections.Generic;

namespace IndividualConnection.Models
{
    public class IncommingData
    {
        public Shape Primary { get; set; }
        public List<Shape> Secondaries { get; set; }

    }
}
