/*
 * Holds one primary shape and its secondary shapes, each with a profile, an id and an Order; the
 * constructor starts both as empty objects, so neither is null.
 */
using System.Collections.Generic;
using Ellevex.Common.Models;

namespace UniversalTools.Models.IndivdualConnection
{ 
        public class PossibleConnection
        {
            public Shape Primary { get; set; }
            public List<Shape> Secondaries { get; set; }

            public PossibleConnection()
            {
                Primary = new Shape();
                Secondaries = new List<Shape>();
            }
        }

        public class Shape
        {
            public string Profile { get; set; }
            public string ID { get; set; }
            public Order Order { get; set; }
        }
}
