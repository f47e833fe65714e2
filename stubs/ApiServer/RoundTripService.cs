using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using RoundTripApiWrapper.Models;
using RoundTripApiWrapper.Models.ResultData;

namespace ApiServer
{
    /// <summary>
    /// The round-trip API: keeps an original and an updated project file per project number in
    /// memory and compares them connection by connection.
    /// </summary>
    public class RoundTripService
    {
        private readonly Dictionary<string, string> _originals = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _updates = new Dictionary<string, string>();

        public Response Handle(string action, string projectNumber, HttpListenerRequest request)
        {
            switch (action)
            {
                case "AddOriginalFile":
                    _originals[projectNumber] = ReadUpload(request);
                    return Program.Json(new { Message = "Stored" });
                case "AddUpdatedFile":
                case "AddUpdatedFileAndSendEmail":
                    _updates[projectNumber] = ReadUpload(request);
                    return Program.Json(new { Message = "Stored" });
                case "GetOriginalXml":
                    return GetXml(_originals, projectNumber, "original");
                case "GetUpdatedXml":
                    return GetXml(_updates, projectNumber, "updated");
                case "RemoveOriginalFile":
                    return Remove(_originals, projectNumber, "original");
                case "RemoveUpdatedFile":
                    return Remove(_updates, projectNumber, "updated");
                case "CompareFiles":
                    return Program.Json(Compare(projectNumber));
            }
            return null;
        }

        private static Response GetXml(Dictionary<string, string> store, string projectNumber, string kind)
        {
            if (!store.TryGetValue(projectNumber, out var xml))
                return Program.Error($"No {kind} file is stored for project {projectNumber}.");
            return new Response { Status = 200, ContentType = "application/xml", Body = Encoding.UTF8.GetBytes(xml) };
        }

        private static Response Remove(Dictionary<string, string> store, string projectNumber, string kind)
        {
            if (!store.Remove(projectNumber))
                return Program.Error($"No {kind} file is stored for project {projectNumber}.");
            return Program.Json(new { Message = "Removed" });
        }

        /// <summary>
        /// The first part of a multipart body, or the whole body when it is not multipart.
        /// </summary>
        private static string ReadUpload(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var type = request.ContentType ?? "";
            var at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return body;
            var boundary = "--" + type.Substring(at + "boundary=".Length).Trim('"');
            var start = body.IndexOf("\r\n\r\n", body.IndexOf(boundary, StringComparison.Ordinal), StringComparison.Ordinal) + 4;
            var end = body.IndexOf("\r\n" + boundary, start, StringComparison.Ordinal);
            return body.Substring(start, end - start);
        }

        private RoundTripResult Compare(string projectNumber)
        {
            bool hasOriginal = _originals.TryGetValue(projectNumber, out var originalXml);
            bool hasUpdate = _updates.TryGetValue(projectNumber, out var updatedXml);
            if (!hasOriginal && !hasUpdate)
                return Failed(StatusCodes.MissingFiles, $"No files have been submitted for project {projectNumber}.");
            if (!hasOriginal)
                return Failed(StatusCodes.MissingOriginalFile, $"The original file of project {projectNumber} is not stored.");
            if (!hasUpdate)
                return Failed(StatusCodes.MissingUpdatedFile, $"The updated file of project {projectNumber} has not been submitted.");

            var original = XDocument.Parse(originalXml).Root;
            var updated = XDocument.Parse(updatedXml).Root;
            var updatedNumber = Value(updated, "MetaData", "ProjectNumber");
            if (updatedNumber != projectNumber)
                return Failed(StatusCodes.ProjectNumberMismatch, $"The updated file is for project {updatedNumber}, not {projectNumber}.");

            var updatedConnections = Children(updated, "Buildings").SelectMany(b => Children(b, "Connections")).ToList();
            var result = new RoundTripResult
            {
                Success = true,
                StatusCode = StatusCodes.Success,
                StatusMessage = "Compared",
                FileVersion = Value(updated, "version"),
                ProjectNumber = updatedNumber,
                DrawingVersion = Value(updated, "DrawingVersion"),
                Buildings = new List<Building>()
            };
            foreach (var building in Children(original, "Buildings"))
            {
                var resultBuilding = new Building { Name = Value(building, "Name"), Connections = new List<Connection>() };
                foreach (var connection in Children(building, "Connections"))
                {
                    var id = Value(connection, "MetaData", "ConnectionID");
                    var matches = updatedConnections.Where(c => Value(c, "MetaData", "ConnectionID") == id).ToList();
                    var source = matches.FirstOrDefault() ?? connection;
                    resultBuilding.Connections.Add(new Connection
                    {
                        ConnectionID = id,
                        IsApplied = Value(source, "MetaData", "IsApplied") == "true",
                        HasBeenDuplicated = matches.Count > 1,
                        DetailerNotes = Value(source, "MetaData", "DetailerNotes"),
                        XmlLocationFloor = Value(connection, "MetaData", "Location", "Elevation"),
                        ModelLocationFloor = Value(source, "MetaData", "ActualLocation", "Elevation"),
                        Differences = matches.Count == 0
                            ? new List<RoundTripChange> { new RoundTripChange { Severity = ChangeSeverities.Error, Name = "Connection", SpecificPath = id, GenericPath = "Connection", OldValue = id } }
                            : Differences(connection, matches[0])
                    });
                }
                result.Buildings.Add(resultBuilding);
            }
            return result;
        }

        private static RoundTripResult Failed(StatusCodes code, string message) => new RoundTripResult { Success = false, StatusCode = code, StatusMessage = message };

        /// <summary>
        /// Every leaf value that differs, by its path inside the connection; a value under
        /// ScheduleData is a Warning, any other an Info.
        /// </summary>
        private static List<RoundTripChange> Differences(XElement original, XElement updated)
        {
            var oldValues = Leaves(original);
            var newValues = Leaves(updated);
            var changes = new List<RoundTripChange>();
            foreach (var path in oldValues.Keys.Union(newValues.Keys))
            {
                oldValues.TryGetValue(path, out var oldValue);
                newValues.TryGetValue(path, out var newValue);
                if (oldValue == newValue) continue;
                changes.Add(new RoundTripChange
                {
                    Severity = path.StartsWith("ScheduleData/") ? ChangeSeverities.Warning : ChangeSeverities.Info,
                    Name = path.Substring(path.LastIndexOf('/') + 1),
                    SpecificPath = path,
                    GenericPath = System.Text.RegularExpressions.Regex.Replace(path, @"\[\d+\]", ""),
                    OldValue = oldValue,
                    NewValue = newValue
                });
            }
            return changes;
        }

        private static Dictionary<string, string> Leaves(XElement element)
        {
            var leaves = new Dictionary<string, string>();
            void Walk(XElement e, string path)
            {
                if (!e.HasElements)
                {
                    leaves[path] = e.Value;
                    return;
                }
                foreach (var group in e.Elements().GroupBy(c => c.Name.LocalName))
                {
                    int i = 0;
                    foreach (var child in group)
                        Walk(child, (path == "" ? "" : path + "/") + group.Key + (group.Count() > 1 ? $"[{i++}]" : ""));
                }
            }
            Walk(element, "");
            return leaves;
        }

        private static IEnumerable<XElement> Children(XElement e, string listName) => e.Element(listName)?.Elements() ?? Enumerable.Empty<XElement>();

        private static string Value(XElement e, params string[] path)
        {
            foreach (var name in path)
                e = e?.Element(name);
            return e?.Value;
        }
    }
}
