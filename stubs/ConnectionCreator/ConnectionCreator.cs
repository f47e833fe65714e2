// Plain stand-in for the maker's connection-design engine, with only what ConnectionShim calls.
// It designs nothing: it works out each member's plain geometry and puts one clip angle at the
// column end of each actual secondary, so the shim's whole path runs on real numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using Ellevex.Common.Models;
using Ellevex.OutputDataModel;
using Ellevex.SPMath;

namespace Ellevex
{
    public class LineEquation
    {
        public Vector3D Direction { get; set; }
    }

    /// <summary>
    /// A member as the engine sees it, in a Y-up frame; angles are in radians.
    /// </summary>
    public class ConceptualShape
    {
        private static readonly Vector3D Up = new Vector3D(0, 1, 0);

        public Vector3D StartPoint { get; }
        public Vector3D EndPoint { get; }
        public Shapes ShapeType { get; }
        public Vector3D StrongAxisDirection { get; }
        public LineEquation LineEquation { get; }
        /// <summary>
        /// Angle of the member above the horizontal.
        /// </summary>
        public double SlopeFromConnection { get; }
        /// <summary>
        /// Angle of the member in plan from the X axis, about Y.
        /// </summary>
        public double SkewFromConnection { get; }
        /// <summary>
        /// Angle about the member's own axis from the vertical plane to its strong axis.
        /// </summary>
        public double RotationFromConnection { get; }
        public double VerticalOffsetFromConnection { get; internal set; }
        public double HorizontalOffsetFromConnection { get; internal set; }

        public ConceptualShape(MemberInfo member)
        {
            StartPoint = member.Point1;
            EndPoint = member.Point2;
            ShapeType = member.ShapeType;
            StrongAxisDirection = member.StrongAxisDirection;
            var direction = (EndPoint - StartPoint).Normalize();
            LineEquation = new LineEquation { Direction = direction };
            SlopeFromConnection = Math.Asin(Math.Max(-1, Math.Min(1, direction.Y)));
            SkewFromConnection = Math.Atan2(-direction.Z, direction.X);
            var planeNormal = direction.Cross(Up);
            RotationFromConnection = planeNormal.Length < 1e-9 || StrongAxisDirection == null ? 0
                : Vector3D.AngleBetweenVectorsWithSign(direction.Cross(planeNormal).Normalize() * -1, StrongAxisDirection, direction);
        }

        /// <summary>
        /// The end of the member nearer the given point.
        /// </summary>
        public Vector3D EndNearest(Vector3D point) => (StartPoint - point).Length <= (EndPoint - point).Length ? StartPoint : EndPoint;
    }

    /// <summary>
    /// Beams framing into a column; the work point lies on the column axis level with the first
    /// beam's end nearest the column.
    /// </summary>
    public class BeamColumnConnection
    {
        public ConceptualShape Column { get; }
        public List<ConceptualShape> Beams { get; }
        public Vector3D WorkPoint { get; }

        public BeamColumnConnection(ConceptualShape column, List<ConceptualShape> beams)
        {
            Column = column;
            Beams = beams;
            var axis = column.LineEquation.Direction;
            Vector3D OnAxis(Vector3D p) => column.StartPoint + axis * (p - column.StartPoint).Dot(axis);
            var first = beams[0];
            var nearEnd = (first.StartPoint - OnAxis(first.StartPoint)).Length <= (first.EndPoint - OnAxis(first.EndPoint)).Length ? first.StartPoint : first.EndPoint;
            WorkPoint = OnAxis(nearEnd);
            foreach (var beam in beams)
            {
                var end = beam.EndNearest(WorkPoint);
                beam.VerticalOffsetFromConnection = end.Y - WorkPoint.Y;
                var plan = new Vector3D(beam.LineEquation.Direction.X, 0, beam.LineEquation.Direction.Z).Normalize();
                var toWorkPoint = new Vector3D(WorkPoint.X - end.X, 0, WorkPoint.Z - end.Z);
                beam.HorizontalOffsetFromConnection = plan.Cross(toWorkPoint).Y;
            }
        }
    }

    public class LocalToGlobalData
    {
        public double ExtraSkewRad { get; set; }
        public double ExtraSlopeRad { get; set; }
        public Vector3D Translation { get; set; }
    }

    public class EllevexSettings
    {
        public bool AssociateParts { get; set; }
        public LocalToGlobalData LocalToGlobal { get; set; }
        public bool OrderBoltHoles { get; set; }
        public bool MemberSurfaceTreamentsInCenter { get; set; }
        public bool OrientWelds { get; set; }
    }

    public class ConnectionCreator
    {
        /// <summary>
        /// One vertical clip angle (ID 1..n) per actual secondary, at its end nearest the work
        /// point (settings.LocalToGlobal.Translation): half the beam's depth tall, long leg along
        /// the beam away from the column, short leg across it.
        /// </summary>
        public Connection CreateConnection(dynamic connection, string designCriteria, string appDataFolder, EllevexSettings settings)
        {
            var workPoint = settings.LocalToGlobal.Translation;
            var output = new Connection();
            int id = 1;
            foreach (Shape beam in connection.MetaData.ActualSecondaries)
            {
                var nearEnd = (beam.StartPoint - workPoint).Length <= (beam.EndPoint - workPoint).Length ? beam.StartPoint : beam.EndPoint;
                var farEnd = nearEnd == beam.StartPoint ? beam.EndPoint : beam.StartPoint;
                var longLeg = new Vector3D(farEnd.X - nearEnd.X, 0, farEnd.Z - nearEnd.Z).Normalize();
                var half = new Vector3D(0, beam.Depth / 4, 0);
                output.Parts.Add(new Angle
                {
                    ID = id++,
                    Points = new List<Vector3D> { nearEnd - half, nearEnd + half },
                    LongLegDirection = longLeg,
                    ShortLegDirection = new Vector3D(0, 1, 0).Cross(longLeg)
                });
            }
            return output;
        }
    }
}

namespace Ellevex.OutputDataModel
{
    public class Part
    {
        public int ID { get; set; }
    }

    public class Angle : Part
    {
        public List<Vector3D> Points { get; set; }
        public Vector3D ShortLegDirection { get; set; }
        public Vector3D LongLegDirection { get; set; }
    }

    public class Connection
    {
        public Vector3D Location { get; set; }
        public List<Part> Parts { get; set; } = new List<Part>();
    }
}
