using System;
using Ellevex.SPMath;

namespace Ellevex.Common.Models
{
    /// <summary>
    /// What the design engine needs to know of a member; a host's subclass supplies each value and
    /// calls Init once its own fields are set.
    /// </summary>
    public abstract class MemberInfo
    {
        public bool IsMember { get; private set; }
        public bool IsMemberStraight { get; private set; }
        public Vector3D Point1 { get; private set; }
        public Vector3D Point2 { get; private set; }
        public Shapes ShapeType { get; private set; }
        public Vector3D StrongAxisDirection { get; private set; }

        protected void Init()
        {
            IsMember = SetIsMember();
            IsMemberStraight = SetIsMemberStraight();
            Point1 = SetPoint1();
            Point2 = SetPoint2();
            ShapeType = SetShapeType();
            StrongAxisDirection = SetStrongAxisDirection();
        }

        protected abstract bool SetIsMember();
        protected abstract bool SetIsMemberStraight();
        protected abstract Vector3D SetPoint1();
        protected abstract Vector3D SetPoint2();
        protected abstract Shapes SetShapeType();
        protected abstract Vector3D SetStrongAxisDirection();
    }

    public enum LegOptions
    {
        BACK_TO_BACK
    }

    /// <summary>
    /// How an angle as the host places it must be turned about its own axis to take the legs the
    /// design asks for.
    /// </summary>
    public abstract class AngleInfo
    {
        public LegOptions LegOption { get; }
        /// <summary>
        /// Signed angle in radians about the axis from start to end (right-hand rule) that turns
        /// the given long leg onto the required one.
        /// </summary>
        public double RequiredRotation { get; }
        /// <summary>
        /// True when the given short leg, so turned, points against the required short leg.
        /// </summary>
        public bool IsFlipped { get; }

        protected AngleInfo(Vector3D startPoint, Vector3D endPoint, Vector3D requiredShortLeg, Vector3D requiredLongLeg, LegOptions legOption)
        {
            LegOption = legOption;
            var axis = (endPoint - startPoint).Normalize();
            var given = GetGivenLegDirections(startPoint, endPoint);
            RequiredRotation = Vector3D.AngleBetweenVectorsWithSign(given.longLegDir, requiredLongLeg, axis);
            var turnedShortLeg = Rotate(given.shortLegDir, axis, RequiredRotation);
            IsFlipped = turnedShortLeg.Dot(requiredShortLeg) < 0;
        }

        protected abstract (Vector3D shortLegDir, Vector3D longLegDir) GetGivenLegDirections(Vector3D startPoint, Vector3D endPoint);

        /// <summary>
        /// Rodrigues' rotation of v about the unit axis.
        /// </summary>
        private static Vector3D Rotate(Vector3D v, Vector3D axis, double angle)
        {
            return v * Math.Cos(angle) + axis.Cross(v) * Math.Sin(angle) + axis * (axis.Dot(v) * (1 - Math.Cos(angle)));
        }
    }
}
