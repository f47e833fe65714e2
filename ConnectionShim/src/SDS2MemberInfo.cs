/*
 * Adapts a wrapped shape to the MemberInfo base. It maps each coordinate (x, y, z) to (x, z, -y)
 * for both end points and the strong axis. It always reports the member as straight and accepts
 * only wide flange shapes.
 */
using System;
using Ellevex.Common.Models;
using Ellevex.SPMath;

namespace ConnectionShim {
    public class SDS2MemberInfo : MemberInfo {
        private Ellevex.Common.Models.Shape _member;
        private readonly Vector3D _strongAxis;
        public SDS2MemberInfo(ShapeWrapper memberWRapper, Vector3D beam1StartPoint = null) {
            _member = memberWRapper.Shape;
            //Axis orientation is different in Interception World
            _strongAxis = new Vector3D(memberWRapper.StrongAxis.X, memberWRapper.StrongAxis.Z, -memberWRapper.StrongAxis.Y);
            // Both fields are assigned before Init, because the overrides below read them.
            Init();
        }

        protected override bool SetIsMember() => true;

        protected override bool SetIsMemberStraight() => true;

        /// <summary>
        /// For example, a start point of (1, 2, 3) becomes (1, 3, -2), the same mapping applied to
        /// the strong axis.
        /// </summary>
        protected override Vector3D SetPoint1() => new Vector3D(_member.StartPoint.X, _member.StartPoint.Z, -_member.StartPoint.Y);

        protected override Vector3D SetPoint2() => new Vector3D(_member.EndPoint.X, _member.EndPoint.Z, -_member.EndPoint.Y);

        protected override Shapes SetShapeType() {
            // Only WideFlange shapes are handled, and any other shape type throws
            // NotImplementedException.
            if (_member is WideFlange)
                return Shapes.WIDE_FLANGE;
            else
                throw new NotImplementedException();
        }
        // Strong axis likely needs to be rotated/translated from IW to this interface.
        protected override Vector3D SetStrongAxisDirection() => _strongAxis;


    }
}
