/*
 * Describes a beam or column as a segment between two points, with a profile name, identifier and
 * numeric direction.
 */
using Ellevex.SPMath;

namespace UniversalTools.Models.GridMatching
{
    public class Member
    {
        public Vector3D StartPoint { get; set; }
        public Vector3D EndPoint { get; set; }

        public string Profile { get; set; }

        public string ID { get; set; }

        public double Direction { get; set; }
    }
}
