/*
 * Holds a structural model as lists of beams, columns, grid lines and elevations, with unit and
 * up-axis settings. Centroid derives a midpoint from the columns' extents, and TranslateBuilding
 * shifts member endpoints and grid line anchors by one offset.
 */
using System.Collections.Generic;
using System.Linq;
using Ellevex.SPMath;
using Urho;

namespace UniversalTools.Models.GridMatching
{
    public class Building
    {
        public List<Member> Beams { get; set; }
        
        public List<Member> Columns { get; set; }

        public List<GridLine> GridLines { get; set; }

        public List<Elevation> Elevations { get; set; }

        public UnitType UnitType { get; set; }
        public UpDirection UpDirection { get; set; }

        public Vector3 Centroid
        {
            get
            {
                // Midpoint of the columns' bounding box: X and Z use start points, height runs
                // from the lowest start Y to the highest end Y; columns spanning X 2 to 10 give X
                // 6. Throws if Columns is empty.
                var minX = (float)Columns.Min(x => x.StartPoint.X);
                var maxX = (float)Columns.Max(x => x.StartPoint.X);
                var minZ = (float)Columns.Min(x => x.StartPoint.Z);
                var maxZ = (float)Columns.Max(x => x.StartPoint.Z);
                var minY = (float)Columns.Min(x => x.StartPoint.Y);
                var maxY = (float)Columns.Max(x => x.EndPoint.Y);

                var centroid = new Vector3(
                    minX + (maxX - minX) / 2f,
                    minY + (maxY - minY) / 2f,
                    minZ + (maxZ - minZ) / 2f);

                return centroid;
            }
        }

        public void TranslateBuilding(Vector3D translation)
        {
            foreach (var member in Beams)
            {
                member.StartPoint += translation;
                member.EndPoint += translation;
            }

            foreach (var member in Columns)
            {
                member.StartPoint += translation;
                member.EndPoint += translation;
            }

            // Grid lines may be null, unlike the member lists; only the anchor point moves, since
            // a translation leaves Direction unchanged.
            if (GridLines != null)
            {
                foreach (var gridLine in GridLines)
                {
                    gridLine.Point1 += translation;
                }
            }
        }
    }
}
