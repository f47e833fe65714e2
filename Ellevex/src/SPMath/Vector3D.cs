using System;

namespace Ellevex.SPMath
{
    /// <summary>
    /// A point or direction in 3D. A class, so callers can change X, Y and Z in place.
    /// </summary>
    public class Vector3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3D() { }

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Length => Math.Sqrt(Dot(this));

        public double Dot(Vector3D v) => X * v.X + Y * v.Y + Z * v.Z;

        public Vector3D Cross(Vector3D v) => new Vector3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        /// <summary>
        /// A zero vector stays zero.
        /// </summary>
        public Vector3D Normalize()
        {
            var length = Length;
            return length == 0 ? new Vector3D() : this * (1 / length);
        }

        /// <summary>
        /// Unsigned angle in radians, 0 to π.
        /// </summary>
        public double AngleBetweenVectors(Vector3D v)
        {
            var lengths = Length * v.Length;
            if (lengths == 0) return 0;
            return Math.Acos(Math.Max(-1, Math.Min(1, Dot(v) / lengths)));
        }

        /// <summary>
        /// Angle in radians from a to b, positive when a turns onto b counter-clockwise seen from
        /// the tip of normal.
        /// </summary>
        public static double AngleBetweenVectorsWithSign(Vector3D a, Vector3D b, Vector3D normal)
        {
            var angle = a.AngleBetweenVectors(b);
            return a.Cross(b).Dot(normal) < 0 ? -angle : angle;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);
        public static Vector3D operator *(Vector3D a, double s) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
        public static Vector3D operator *(double s, Vector3D a) => a * s;

        public override string ToString() => $"({X}, {Y}, {Z})";
    }
}
