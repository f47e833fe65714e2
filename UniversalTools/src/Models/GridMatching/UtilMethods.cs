/*
 * Static helpers for grid matching: converting a length in a UnitType to meters, copying a
 * double-precision vector into a float Urho vector, and turning radians into degrees.
 */
using System;

namespace UniversalTools.Models.GridMatching
{
    public static class UtilMethods
    {
        public static T ConvertToMeter<T>(T val, UnitType units) where T : IComparable
        {
            // Arithmetic runs through dynamic so any numeric T works. A unit outside the listed
            // cases leaves default(T), which is zero.
            dynamic newValue = default(T);
            switch (units)
            {
                case UnitType.Feet:
                    // One foot is 12 inches of 0.0254 m each, so 10 feet gives 3.048.
                    newValue = (dynamic)val * 12 * 0.0254;
                    break;
                case UnitType.Inches:
                    newValue = (dynamic)val * 0.0254;
                    break;
                case UnitType.Meters:
                    newValue = val;
                    break;
                case UnitType.Millimeters:
                    // With an integer T this is integer division, so 1500 gives 1.
                    newValue = (dynamic)val / 1000;
                    break;
                case UnitType.Yards:
                    newValue = (dynamic)val * 36 * 0.0254;
                    break;
            }

            return newValue;
        }

        public static Urho.Vector3 Vector3DToVector3(Ellevex.SPMath.Vector3D vector)
        {
            return new Urho.Vector3((float)vector.X, (float)vector.Y, (float)vector.Z);
        }

        public static float RadToDegree(float rad)
        {
            // Computed in float, so pi is held at single precision.
            return rad * 180 / ((float)Math.PI);
        }
    }
}
