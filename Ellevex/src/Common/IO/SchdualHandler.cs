using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Ellevex.Common.Models;

namespace Ellevex.Common.IO
{
    public static class DesignCriteria
    {
        /// <summary>
        /// Item1 is the DrawingVersion and Item2 the ScheduleSetID of the project file; a missing
        /// tag gives null.
        /// </summary>
        public static Tuple<string, string> GetDesignCriteria(string xmlFilePath)
        {
            var text = File.ReadAllText(xmlFilePath);
            return Tuple.Create(ReadTag(text, "DrawingVersion"), ReadTag(text, "ScheduleSetID"));
        }

        private static string ReadTag(string text, string tag)
        {
            var match = Regex.Match(text, $"<{tag}>(.*?)</{tag}>", RegexOptions.Singleline);
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }
    }

    /// <summary>
    /// Reads and writes the project file with the types of its schedule assembly,
    /// {Assemblies}{scheduleSetId}.dll, so each connection's ScheduleData keeps its schedule type.
    /// </summary>
    public class SchdualHandler
    {
        private readonly string _assemblyPath;
        private static readonly System.Collections.Generic.Dictionary<string, XmlSerializer> _serializers = new System.Collections.Generic.Dictionary<string, XmlSerializer>();
        private string _xmlFilePath;

        public SchdualHandler(string scheduleSetId, string appDataFolder)
        {
            _assemblyPath = FilePaths.GetInstance(appDataFolder).Assemblies + scheduleSetId + ".dll";
        }

        private XmlSerializer Serializer
        {
            get
            {
                // One serializer per schedule assembly and process, since building one is slow.
                lock (_serializers)
                {
                    if (!_serializers.TryGetValue(_assemblyPath, out var serializer))
                    {
                        if (!File.Exists(_assemblyPath))
                            throw new FileNotFoundException($"The schedule assembly {_assemblyPath} was not found.", _assemblyPath);
                        var scheduleTypes = Assembly.LoadFrom(_assemblyPath).GetExportedTypes();
                        serializer = new XmlSerializer(typeof(SolriVanProject), scheduleTypes);
                        _serializers.Add(_assemblyPath, serializer);
                    }
                    return serializer;
                }
            }
        }

        public SolriVanProject ParseSched(string xmlFilePath)
        {
            var serializer = Serializer;
            _xmlFilePath = xmlFilePath;
            using (var stream = File.OpenRead(xmlFilePath))
            {
                return (SolriVanProject)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Writes the project over the file that ParseSched last read.
        /// </summary>
        public void WriteToDisk(SolriVanProject project)
        {
            using (var stream = File.Create(_xmlFilePath))
            {
                Serializer.Serialize(stream, project);
            }
        }
    }
}
