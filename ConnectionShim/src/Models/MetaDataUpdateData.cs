/*
 * Carries an updated primary shape and its updated secondary shapes, together with an applied
 * flag, two identifiers, a building index, two grid line names, an elevation string and a location
 * vector.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Ellevex.Common.Models;
using Ellevex.SPMath;

namespace ConnectionShim.Models {
    public class MetaDataUpdateData{
        public Shape UpdatedPrimary { get; set; }
        public List<Shape> UpdatedSecondaries { get; set; }
        public bool IsApplied { get; set; }
        public string ThirdPartyID { get; set; }
        public string ConnectionID { get; set; }
        public int BuildingIndex { get; set; }
        public string GridLine1 { get; set; }
        public string GridLine2 { get; set; }
        public string Elevation { get; set; }
        public Vector3D Location { get; set; }
    }
}
