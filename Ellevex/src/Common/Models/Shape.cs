/*
 * Member data stored in the project file. Shape describes one member by profile, end points, size,
 * offsets and strong axis. WideFlange adds section dimensions and its slope, skew and rotation
 * angles. Location and UserAgreement hold placement and acceptance records. XmlInclude lets a
 * Shape-typed property serialize a WideFlange together with its extra fields.
 */
using System.Xml.Serialization;
using Ellevex.Attributes;
using Ellevex.SPMath;

namespace Ellevex.Common.Models
{
    public enum Order
    {
        Start,
        End
    }

    public enum Shapes
    {
        WF,
        PIP,
        HSS_ROUND,
        HSS_RECT,
        CH,
        /// <summary>
        /// An alias: WIDE_FLANGE has WF's value 0, so the two names compare equal.
        /// </summary>
        WIDE_FLANGE = WF
    }

    [XmlInclude(typeof(WideFlange))]
    public class Shape
    {
        /// <summary>
        /// Marks the profile as a name from the Member library, so matching looks it up there.
        /// </summary>
        [Matchable(MatchableCategory.Member)]
        public string Profile { get; set; }
        public int ID { get; set; }
        public string ThirdPartyMemberID { get; set; }
        public Order Order { get; set; }
        public int OrderId { get; set; }
        public bool IsColumn { get; set; }
        public Vector3D StartPoint { get; set; }
        public Vector3D EndPoint { get; set; }
        public double Width { get; set; }
        public double Depth { get; set; }
        public double CenterLineOffsetVertical { get; set; }
        public double CenterLineOffsetHorizontal { get; set; }
        public Vector3D StrongAxisDirection { get; set; }
    }

    public class WideFlange : Shape
    {
        public double FlangeThickness { get; set; }
        public double K1Dimension { get; set; }
        public double KDimension { get; set; }
        public double WebThickness { get; set; }
        /// <summary>
        /// Angles in radians of the member relative to its connection.
        /// </summary>
        public double Slope { get; set; }
        public double Skew { get; set; }
        public double Rotation { get; set; }

        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances when reading.
        /// </summary>
        public WideFlange() { }

        /// <summary>
        /// Leaves ID, Order, OrderId, IsColumn, the offsets, StrongAxisDirection and the section
        /// dimensions at their defaults.
        /// </summary>
        public WideFlange(Vector3D startPoint, Vector3D endPoint, double width, double depth, string profile, double slope, double skew, double rotation)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Width = width;
            Depth = depth;
            Profile = profile;
            Slope = slope;
            Skew = skew;
            Rotation = rotation;
        }
    }

    public class Location
    {
        public string GridLine1 { get; set; }
        public string GridLine2 { get; set; }
        public string Elevation { get; set; }
        public Vector3D NumericLocation { get; set; }
    }

    public class UserAgreement
    {
        public string Username { get; set; }
        public System.DateTime AgreementDate { get; set; }
    }
}
