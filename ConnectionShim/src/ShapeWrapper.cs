using Ellevex.Common.Models;
using Ellevex.SPMath;
using Newtonsoft.Json;

namespace ConnectionShim {
    /// <summary>
    /// Pairs a shape with its strong axis, which is given in the detailing model's axes.
    /// </summary>
    public class ShapeWrapper {
        public Shape Shape { get; set; }
        public Vector3D StrongAxis { get; set; }
        public Vector3D ColumnSlope { get; set; } //currently unused, but may be supported in the near future. Placed here for future use.
    }
}
