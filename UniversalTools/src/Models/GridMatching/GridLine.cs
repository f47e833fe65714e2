/*
 * Defines a named grid line by one point on it and a direction vector.
 */
using Urho;

namespace UniversalTools.Models.GridMatching
{
    public class GridLine
    {
        public Ellevex.SPMath.Vector3D Point1 { get; set; }
        public Ellevex.SPMath.Vector3D Direction { get; set; }
        public string Name { get; set; }
    }
}
