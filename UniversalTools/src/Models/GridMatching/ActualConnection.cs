/*
 * Plain data for one connection found in the model: the column at a node, the beams at it with a
 * used flag each, its location, two grid line names, elevation and whether a grid match was found.
 */
using System.Collections.Generic;
using Urho;

namespace UniversalTools.Models.GridMatching
{
    public class ActualConnection
    {
        public string ConnectionID { get; set; }
        public Node Node { get; set; }
        public bool GridMatchFound { get; set; }
        public Member Column { get; set; }
        public List<ActualConnectionBeam> Beams { get; set; }
        public Vector3 Location { get; set; }
        public string GridLine1 { get; set; }
        public string GridLine2 { get; set; }
        public string Elevation { get; set; }

        public ActualConnection()
        {
        }
    }

    public class ActualConnectionBeam
    {
        public Member Member { get; set; }
        public bool HasBeenUsed { get; set; }
    }
}
