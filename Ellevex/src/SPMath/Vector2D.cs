using System;

namespace Ellevex.SPMath
{
    public class Vector2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double Length => Math.Sqrt(X * X + Y * Y);

        public static Vector2D operator -(Vector2D a, Vector2D b) => new Vector2D(a.X - b.X, a.Y - b.Y);
    }

    public class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// The line through two points; each flag says whether it runs on past that point, so two
    /// false flags make a segment.
    /// </summary>
    public class Line2D
    {
        public Point2D Point1 { get; }
        public Point2D Point2 { get; }
        public bool ExtendsPastPoint1 { get; }
        public bool ExtendsPastPoint2 { get; }

        public Line2D(Point2D point1, Point2D point2, bool extendsPastPoint1, bool extendsPastPoint2)
        {
            Point1 = point1;
            Point2 = point2;
            ExtendsPastPoint1 = extendsPastPoint1;
            ExtendsPastPoint2 = extendsPastPoint2;
        }

        /// <summary>
        /// True when the point lies within tolerance of the line, measured to the nearest end
        /// where the line stops there.
        /// </summary>
        public bool ContainsPoint(Point2D point, double tolerance)
        {
            double dx = Point2.X - Point1.X, dy = Point2.Y - Point1.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared == 0 ? 0 : ((point.X - Point1.X) * dx + (point.Y - Point1.Y) * dy) / lengthSquared;
            if (t < 0 && !ExtendsPastPoint1) t = 0;
            if (t > 1 && !ExtendsPastPoint2) t = 1;
            double nx = Point1.X + t * dx - point.X, ny = Point1.Y + t * dy - point.Y;
            return Math.Sqrt(nx * nx + ny * ny) <= tolerance;
        }
    }
}
