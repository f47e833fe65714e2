/*
 * Candidate connection record: a column, the beams meeting it, a location, the two grid line names
 * and floor level identifying it, plus a scene node.
 */
using System.Collections.Generic;
using Urho;

namespace UniversalTools.Models.GridMatching
{
    public class GMPossibleConnection
    {
        public Member Column { get; set; }
        public List<Member> Beams { get; set; }
        public Vector3 Location { get; set; }
        public string GridLineOne { get; set; }
        public string GridLineTwo { get; set; }
        public string FloorLevel { get; set; }
        public Node Node { get; set; }
    }
}
