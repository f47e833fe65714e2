using System;

namespace Ellevex.SPMath
{
    /// <summary>
    /// A 4x4 transform acting on column vectors, so A * B * v applies B first.
    /// </summary>
    public class Matrix4D
    {
        private readonly double[,] _m = new double[4, 4];

        public double this[int row, int column]
        {
            get => _m[row, column];
            set => _m[row, column] = value;
        }

        public static Matrix4D Identity()
        {
            var m = new Matrix4D();
            for (int i = 0; i < 4; i++) m[i, i] = 1;
            return m;
        }

        /// <summary>
        /// Right-hand rule: a positive angle turns Y toward Z.
        /// </summary>
        public static Matrix4D RotateX(double angle) => Rotation(1, 2, angle);

        /// <summary>
        /// Right-hand rule: a positive angle turns Z toward X.
        /// </summary>
        public static Matrix4D RotateY(double angle) => Rotation(2, 0, angle);

        /// <summary>
        /// Right-hand rule: a positive angle turns X toward Y.
        /// </summary>
        public static Matrix4D RotateZ(double angle) => Rotation(0, 1, angle);

        private static Matrix4D Rotation(int from, int to, double angle)
        {
            var m = Identity();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            m[from, from] = c;
            m[from, to] = -s;
            m[to, from] = s;
            m[to, to] = c;
            return m;
        }

        public static Matrix4D operator *(Matrix4D a, Matrix4D b)
        {
            var m = new Matrix4D();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        m[i, j] += a[i, k] * b[k, j];
            return m;
        }

        public static Vector3D operator *(Matrix4D m, Vector3D v)
        {
            return new Vector3D(
                m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z + m[0, 3],
                m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z + m[1, 3],
                m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z + m[2, 3]);
        }
    }
}

namespace Ellevex.SPMath.Extensions
{
    public static class AngleExtensions
    {
        public static double RadToDegree(this double radians) => radians * 180 / Math.PI;
    }
}
