/*
 * Scene component describing a column and its beams at a grid intersection, labeled by two grid
 * line names and an elevation. The constructor stores the location twice, so Location may change
 * while OrigLocation keeps the starting value.
 */
using System.Collections.Generic;
using Urho;

namespace UniversalTools.Models.GridMatching
{
    public class Intersection : Component
    {
        public readonly Vector3 OrigLocation;

        public Member Column { get; set; }
        public List<Member> Beams { get; set; }
        public Vector3 Location { get; set; }
        public string ConnectionID { get; set; }
        public string GridLine1 { get; set; }
        public string GridLine2 { get; set; }
        public string Elevation { get; set; }

        public Intersection(Vector3 location)
        {
            Location = location;
            OrigLocation = location;
        }
    }
}
