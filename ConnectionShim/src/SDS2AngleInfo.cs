/*
 * Works out the given leg directions of a back-to-back angle from its end points, in a frame where
 * Y points up. The base class receives the required leg directions and the back-to-back option,
 * and GetGivenLegDirections sets IsVertical each time it runs.
 */
using System;
using Ellevex.Common.Models;
using Ellevex.SPMath;

namespace ConnectionShim {
    public class SDS2AngleInfo : AngleInfo {
        public bool IsVertical { get; set; }

        public SDS2AngleInfo(Vector3D startPoint, Vector3D endPoint, Vector3D reqShortLegDir, Vector3D reqLongLegDir) : base(startPoint, endPoint, reqShortLegDir, reqLongLegDir, LegOptions.BACK_TO_BACK) { }
        protected override (Vector3D shortLegDir, Vector3D longLegDir) GetGivenLegDirections(Vector3D startPoint, Vector3D endPoint) {
            var z = new Vector3D(0, 1, 0);  //Z axis is up in Interception world

            var beamDir = endPoint - startPoint;
            var angle = z.AngleBetweenVectors(beamDir);
            // The member counts as vertical when it lies within 0.0001 radian of the up axis in
            // either direction; for example, (0,0,0) to (0,5,0) gives an angle of 0.
            IsVertical = angle <= .0001 || Math.PI - angle <= .0001;

            var shortLegDir = new Vector3D(0, 0, 0);
            var longLegDir = new Vector3D(0, 0, 0);

            if (IsVertical) {
                longLegDir.X = startPoint.Y > endPoint.Y ? -1 : 1;
                shortLegDir.Z = -1; //Assuming Y is always in positive  direction
            } else {
                // For a run from (0,0,0) to (L,0,0), crossZ is (0,0,L), the long leg is (0,-L²,0)
                // and the short leg is (0,0,-L³), which normalize to (0,-1,0) and (0,0,-1).
                var crossZ = beamDir.Cross(z);
                longLegDir = beamDir.Cross(crossZ);
                shortLegDir = beamDir.Cross(longLegDir);
            }

            //    Only support Vertical or Horizontal for now
            return (shortLegDir.Normalize(), longLegDir.Normalize());
        }
    }
}
