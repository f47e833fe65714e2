/*
 * The object tree of the project file that SchdualHandler reads and writes. A project holds
 * metadata and buildings, each building holds its designed and unsupported connections, and each
 * connection holds its metadata plus a ScheduleData object. The list properties on the project,
 * its metadata and its buildings start empty, so a file without those elements still yields empty
 * lists rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Ellevex.SPMath;

namespace Ellevex.Common.Models
{
    /// <summary>
    /// The project file: per building, the connections designed for the job.
    /// </summary>
    [XmlRoot("SolriVanProject")]
    public class SolriVanProject
    {
        /// <summary>
        /// The element is named version in lower case, while the other members take their property
        /// names.
        /// </summary>
        [XmlElement("version")]
        public string Version { get; set; }
        public string ScheduleSetID { get; set; }
        public string DrawingVersion { get; set; }
        public ProjectMetaData MetaData { get; set; } = new ProjectMetaData();
        public List<SolriVanBuilding> Buildings { get; set; } = new List<SolriVanBuilding>();
    }

    public class ProjectMetaData
    {
        public string ProjectNumber { get; set; }
        public bool HasBeenMatched { get; set; }
        public List<UserAgreement> UserAgreements { get; set; } = new List<UserAgreement>();
    }

    public class SolriVanBuilding
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public List<SolriVanConnection> Connections { get; set; } = new List<SolriVanConnection>();
        public List<SolriVanUnsupportedConnection> UnsupportedConnections { get; set; } = new List<SolriVanUnsupportedConnection>();
    }

    public class SolriVanUnsupportedConnection
    {
        public Location Location { get; set; }
        public string UnsupportedReason { get; set; }
    }

    public class SolriVanConnection
    {
        public ConnectionMetaData MetaData { get; set; }
        /// <summary>
        /// An instance of the schedule assembly's ScheduleData type.
        /// </summary>
        public object ScheduleData { get; set; }
    }

    public class ConnectionMetaData
    {
        public string ConnectionID { get; set; }
        public bool IsApplied { get; set; }
        public bool HasBeenMatched { get; set; }
        public bool HasUserUpdates { get; set; }
        public string ThirdPartyConnectionID { get; set; }
        public string MiscID { get; set; }
        public string DetailerNotes { get; set; }
        /// <summary>
        /// Stored on its own, not derived from the Secondaries list.
        /// </summary>
        public int NumberOfSecondaries { get; set; }
        public Vector3D ConnectionOrientation { get; set; }
        public Location Location { get; set; }
        public Location ActualLocation { get; set; }
        /// <summary>
        /// The primary and secondaries sit beside ActualPrimary and ActualSecondaries; each Shape
        /// slot can hold a WideFlange through Shape's XmlInclude.
        /// </summary>
        public Shape Primary { get; set; }
        /// <summary>
        /// Secondaries and ActualSecondaries have no initializer, so they stay null when the file
        /// lacks them.
        /// </summary>
        public List<Shape> Secondaries { get; set; }
        public Shape ActualPrimary { get; set; }
        public List<Shape> ActualSecondaries { get; set; }
    }
}
