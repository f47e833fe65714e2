/*
 * Runs as a command-line tool that performs one of three actions on a connection stored in an XML
 * schedule, chosen by a -command argument. Main parses the key/value arguments into static fields,
 * which the action methods then read, so parsing must finish before dispatch. CreateConnection
 * loads a JSON connection request and finds the matching connection in the parsed schedule. It
 * then builds preliminary geometry, asks ConnectionCreator for the design, and writes a JSON
 * result beside the input with an .out suffix. UpdateMetaData and FreeUpConnection both pass their
 * changes to MetaDataUpdater: the first uses values read from a JSON file, the second the
 * command-line connection ID and building index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniversalTools.Models;
using Ellevex.Common.IO;
using Ellevex.Common.Models;
using Newtonsoft.Json;
using Ellevex.OutputDataModel;
using Newtonsoft.Json.Serialization;
using Ellevex;
using Ellevex.SPMath;
using ConnectionShim.Models;
namespace ConnectionShim
{
    class Program
    {
        /// <summary>
        /// Set only by Main from the command line and read by the action methods; each stays empty
        /// or zero when its argument is absent.
        /// </summary>
        static string _xmlFilePath = "";
        static string _incommingDataPath = "";
        static string _baseFolderPath = "";
        static string _connectionID = "";
        static int _buildingIndex = 0;
        static void Main(string[] args)
        {
            Commands command = Commands.None;
            foreach (var arg in args) {
                // Each argument is a key and a value joined by '?' or '!', so "-buildingIndex?2"
                // yields ["-buildingIndex", "2"]; a key with no value makes pair[1] throw, unknown
                // keys are ignored, and a repeated key keeps its last value.
                var pair = arg.Split(new[] { '?','!' }, StringSplitOptions.RemoveEmptyEntries);

                switch (pair[0]) {
                    case "-xml":
                        _xmlFilePath = pair[1];
                        break;
                    case "-incomming":
                        _incommingDataPath = pair[1];
                        break;
                    case "-base":
                        _baseFolderPath = pair[1];
                        break;
                    case "-connID":
                        _connectionID = pair[1];
                        break;
                    case "-buildingIndex":
                        _buildingIndex = int.Parse(pair[1]);
                        break;
                    case "-command":
                        // Enum.Parse throws on a name that is not defined in Commands.
                        command = (Commands)Enum.Parse(typeof(Commands), pair[1]);
                        break;
                    default:
                        break;
                }
            }
            // With no -command argument the command stays None and the program exits without doing
            // anything.
            switch (command) {
                case Commands.CreateConnection:
                    CreateConnection();
                    break;
                case Commands.UpdateMetaData:
                    UpdateMetaData();
                    break;
                case Commands.FreeConnection:
                    FreeUpConnection();
                    break;
                default:
                    break;
            }
        }
        static void CreateConnection() {
            var data = File.ReadAllText(_incommingDataPath);
            // TypeNameHandling.Objects lets the JSON carry type names, so derived shape types in
            // the request are restored as their concrete classes.
            var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects };
            var incomming = JsonConvert.DeserializeObject<IncommingConnection>(data, settings);
            var dc = DesignCriteria.GetDesignCriteria(_xmlFilePath);
            var sPlate = dc.Item1;
            // A null second item of the design-criteria tuple is replaced by an empty string; the
            // parsed model is dynamic, so the member names used below are resolved only at run
            // time.
            dynamic sds2Model = new SchdualHandler(dc.Item2 is null? "" : dc.Item2, _baseFolderPath).ParseSched(_xmlFilePath);
            dynamic sds2Connection = null;
            // Linear search of the selected building, where the first connection with a matching
            // ConnectionID wins; an out-of-range building index throws before the search starts.
            foreach (var connection in sds2Model.Buildings[_buildingIndex].Connections) {
                if (connection.MetaData.ConnectionID == _connectionID) {
                    sds2Connection = connection;
                    break;
                }
            }
            if (sds2Connection == null) {
                throw new Exception($"Connection {_connectionID} was not found in the SolriVan XML");
            }
            ConceptualShape PrimaryPrelim = null;
            Shape PrimarySDS2 = null;
            var prelimBeams = new List<(int id, ConceptualShape beam)>();
            var sds2Beams = new List<(int id, Shape beam)>();
            // Starts a fresh list that the GetFinalShape results are appended to below, replacing
            // whatever the schedule held.
            sds2Connection.MetaData.ActualSecondaries = new List<Shape>();

            if (sds2Connection.MetaData.ActualSecondaries != null) {
                // IDs start at 1 and tie each input secondary to its preliminary counterpart,
                // because both lists are later searched by id.
                var id = 1;
                foreach (var secondary in incomming.Secondaries) {
                    sds2Beams.Add((id, secondary.Shape));
                    var prelim = new ConceptualShape(new SDS2MemberInfo(secondary));
                    prelimBeams.Add((id, prelim));
                    id++;
                }
            }
            if (sds2Connection.MetaData.ActualPrimary != null) {
                PrimarySDS2 = incomming.Primary.Shape;
                // The primary's preliminary shape is built relative to the first secondary's start
                // point, so the request needs at least one secondary or this indexing throws.
                PrimaryPrelim = new ConceptualShape(new SDS2MemberInfo(incomming.Primary, sds2Beams[0].beam.StartPoint));
            }

            var model = new BeamColumnConnection(PrimaryPrelim, prelimBeams.Select(x => x.beam).ToList());
            var orderID = -2;
            var beamOID = 1;
            // The primary is finalized with id -1, which GetFinalShape turns into IsColumn, and
            // with OrderId 1.
            sds2Connection.MetaData.ActualPrimary = GetFinalShape(model.Column, incomming.Primary.Shape, -1, beamOID);
            for (int i = 0; i < model.Beams.Count; i++) {
                // Secondaries get ids -2, -3 and so on, and OrderIds 1, 2 and so on, taken from
                // the counters before they change.
                sds2Connection.MetaData.ActualSecondaries.Add(GetFinalShape(model.Beams[i], sds2Beams[i].beam, orderID--, beamOID++));
                // After the increment, beamOID - 2 equals the loop index, so the first beam gets
                // Order 0 and the second gets Order 1.
                sds2Connection.MetaData.ActualSecondaries[i].Order = (Order)(beamOID - 2);
            }

            // The skew is the signed angle about +Y between +X and the first beam's direction
            // flattened onto the XZ plane; the model's work point becomes the translation.
            var globalTranslation = new LocalToGlobalData() {
                //If the X direction has a negative component, we need to make it positive (to the right as discussed since the vector 1,0,0 (local X) points to the right
                //Now because we are back in local Z (world) reference frame, we are looking at just in the X direction.
                //If we have a vector that is -1,0,0 where every other vector is positive x
                //This is pointing to the left, so we need to make it go to the right, so negate it again.
                ExtraSkewRad = -Vector3D.AngleBetweenVectorsWithSign(new Vector3D(model.Beams[0].LineEquation.Direction.X, 0, model.Beams[0].LineEquation.Direction.Z), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0)),
                //SP beams should have zero slope
                ExtraSlopeRad = 0,
                Translation = model.WorkPoint
            };
            Connection output = null;
            try { 
                output = new ConnectionCreator().CreateConnection(sds2Connection, sPlate, _baseFolderPath, new EllevexSettings() {
                    AssociateParts = true,
                    LocalToGlobal = globalTranslation,
                    OrderBoltHoles = true,
                    MemberSurfaceTreamentsInCenter = true,
                    OrientWelds = true
                });

                //Find lowest beam, because we are snapping the Y coordinat by the depth for SDS2 (Z is up in SDS2)
                var lowestSdsBeam = sds2Beams.OrderBy(x => x.beam.StartPoint.Z).ToList()[0];
                // The id maps the lowest input beam back to its preliminary shape, whose slope is
                // needed below.
                var id = lowestSdsBeam.id;
                var lowestBeam = lowestSdsBeam.beam;
                var uBeam = prelimBeams.First(x => x.id == id).beam;
                output.Location = globalTranslation.Translation;
                // Raises the location by half the beam depth measured vertically: a depth of 20 at
                // slope 0 adds 10, while a slope of 60 degrees (cos 0.5) adds 20.
                output.Location.Y += lowestBeam.Depth /(2*Math.Cos(uBeam.SlopeFromConnection));
            } catch (Exception e) {
                // Failures are logged into the XML file's folder before being rethrown, so no .out
                // file is written.
                UniversalTools.Models.Utils.ErrorLogger.GetInstance($@"{Path.GetDirectoryName(_xmlFilePath)}\", FilePaths.GetInstance(_baseFolderPath)).LogError(e, "Ellevex Conneciton Creation");
                throw e;
            }
            var wrapper = new ConnectionWrapper() {
                Connection = output,
                UpdatedSecondaries = sds2Beams.Select(x => {
                    // Each updated secondary keeps its input endpoints and section sizes but takes
                    // slope, skew and rotation from the preliminary beam with the same id; any
                    // member that is not a WideFlange aborts the whole run.
                    var pBeam = prelimBeams.First(y => y.id == x.id).beam;
                    Shape newBeam = null;
                    if (x.beam is WideFlange wf) {
                        newBeam = new WideFlange(x.beam.StartPoint, x.beam.EndPoint, x.beam.Width, x.beam.Depth, x.beam.Profile, pBeam.SlopeFromConnection, pBeam.SkewFromConnection, pBeam.RotationFromConnection);
                    } else {
                        throw new Exception("Unsupported Member");
                    }
                    return newBeam;
                }).ToList()
            };
            // The primary is rebuilt the same way; a primary that is not a WideFlange, or a null
            // one, throws here.
            if (PrimarySDS2 is WideFlange pwf) {
                wrapper.UpdatedPrimary = new WideFlange(PrimarySDS2.StartPoint, PrimarySDS2.EndPoint, PrimarySDS2.Width, PrimarySDS2.Depth, PrimarySDS2.Profile, PrimaryPrelim.SlopeFromConnection, PrimaryPrelim.SkewFromConnection, PrimaryPrelim.RotationFromConnection);
            } else {
                throw new Exception("Unsupported Member");
            }
            foreach (var part in output.Parts) {
                // Only Angle parts produce angle info, built from their first two points and their
                // leg directions and keyed by part ID.
                if (part is Angle p) {
                    //From Ellevex
                    Vector3D startPoint = new Vector3D(p.Points[0].X, p.Points[0].Y, p.Points[0].Z);
                    Vector3D endPoint = new Vector3D(p.Points[1].X, p.Points[1].Y, p.Points[1].Z);
                    SDS2AngleInfo info = new SDS2AngleInfo(startPoint, endPoint, p.ShortLegDirection, p.LongLegDirection);
                    wrapper.AngleInfos.Add(new SDS2AngleInfoDataItem(info, p.ID));
                }
            }
            settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects, Formatting = Formatting.Indented };
            var result = JsonConvert.SerializeObject(wrapper, settings);
            // The result is written beside the input file with .out appended and keeps type names,
            // so a reader can restore the derived types.
            File.WriteAllText(_incommingDataPath + ".out", result);
        }
        static void UpdateMetaData() {
            var data = File.ReadAllText(_incommingDataPath);
            var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Objects };
            // The connection ID and building index also come from the JSON file, so the -connID
            // and -buildingIndex arguments are not read on this path.
            var update = JsonConvert.DeserializeObject<MetaDataUpdateData>(data, settings);
            var dc = DesignCriteria.GetDesignCriteria(_xmlFilePath);
            new UniversalTools.Utils.MetaDataUpdater(_xmlFilePath, dc.Item2, _baseFolderPath).
                UpdateMetaData(update.UpdatedPrimary, update.UpdatedSecondaries, update.IsApplied, update.ThirdPartyID, update.ConnectionID, new GridInformation() {
                    Elevation = update.Elevation,
                    GridLine1 = update.GridLine1,
                    GridLine2 = update.GridLine2,
                    Location = update.Location
                }, update.BuildingIndex);
        }
        static void FreeUpConnection() {
            var dc = DesignCriteria.GetDesignCriteria(_xmlFilePath);
            // Only clears the applied flag for the connection named on the command line; no input
            // file is read.
            new UniversalTools.Utils.MetaDataUpdater(_xmlFilePath, dc.Item2, _baseFolderPath).UpdateIsApplied(false, _connectionID, _buildingIndex);
        }

        /// <summary>
        /// Combines the preliminary shape's placement and orientation with the input member's
        /// section dimensions.
        /// </summary>
        static Shape GetFinalShape(ConceptualShape prelimShape, Shape sds2Member, int id, int orderID) {
            Shape newShape = null;
            var newDepth = sds2Member.Depth;
            var newWidth = sds2Member.Width;
            switch (prelimShape.ShapeType) {
                case Shapes.WF:
                    var wf = sds2Member as WideFlange;
                    var FT = wf.FlangeThickness;
                    var K1 = wf.K1Dimension;
                    var WT = wf.WebThickness;
                    // K is K1 plus the flange thickness, so a K1 of 0.75 and a flange of 0.5 give
                    // 1.25.
                    var k = K1 + FT;
                    // IsColumn is true only for id -1; if the input member is not a WideFlange,
                    // the cast above yields null and reading its properties throws.
                    newShape = new WideFlange(prelimShape.StartPoint, prelimShape.EndPoint, newWidth, newDepth, wf.Profile, prelimShape.SlopeFromConnection, prelimShape.SkewFromConnection, prelimShape.RotationFromConnection) {
                        FlangeThickness = FT,
                        K1Dimension = K1,
                        KDimension = k,
                        WebThickness = WT,
                        OrderId = orderID,
                        ID = id,
                        IsColumn = id == -1,
                        CenterLineOffsetVertical = prelimShape.VerticalOffsetFromConnection,
                        CenterLineOffsetHorizontal = prelimShape.HorizontalOffsetFromConnection,
                        StrongAxisDirection = prelimShape.StrongAxisDirection
                    };
                    break;
                // These section types are recognised but rejected; any shape type not listed falls
                // through and the method returns null.
                case Shapes.PIP:
                    throw new NotSupportedException();
                case Shapes.HSS_ROUND:
                    throw new NotSupportedException();
                case Shapes.HSS_RECT:
                    throw new NotSupportedException();
                case Shapes.CH:
                    throw new NotSupportedException();
                default:
                    break;
            }
            return newShape;
        }
    }
}
