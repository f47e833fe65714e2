/*
 * Drives the round-trip API client against the service at the ROUNDTRIP_API_URI address. Original
 * and updated project files are uploaded under a project number, then compared, fetched or
 * removed. Each test makes a random project number and writes it over the sample's P-100, so tests
 * and runs do not share server state. Updated files come from plain text replacement in the XML,
 * so each replaced string must appear in the sample exactly as written.
 */
using System.IO;
using System.Linq;
using System.Text;
using RoundTripApiWrapper;
using RoundTripApiWrapper.Models;
using Xunit;

namespace Tests
{
    public class RoundTripTests
    {
        /// <summary>
        /// xUnit builds the class anew for each test, so each test gets its own manager and a
        /// freshly read copy of the sample text.
        /// </summary>
        private readonly RoundTripApiManager _manager = new RoundTripApiManager("test-key", TestData.Env("ROUNDTRIP_API_URI"));
        private readonly string _original = File.ReadAllText(TestData.NewProject());

        private static Stream AsStream(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// Eight hex digits of a new GUID, for example P-3f9a0c1b, keep project numbers apart
        /// across tests and runs.
        /// </summary>
        private static string NewProjectNumber() => "P-" + System.Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Only the exact element text is replaced; if it is absent, the number stays P-100.
        /// </summary>
        private string ForProject(string projectNumber, string xml = null) => (xml ?? _original).Replace("<ProjectNumber>P-100</ProjectNumber>", $"<ProjectNumber>{projectNumber}</ProjectNumber>");

        [Fact]
        public void CompareFilesReportsChangedValuesAndMissingConnections()
        {
            var number = NewProjectNumber();
            var original = ForProject(number);
            // The edits change C1_2's bolt grade, rename C2_1 so the update lacks it, and flip
            // C1_1's IsApplied; the last edit matches only if IsApplied directly follows the ID
            // element.
            var updated = original.Replace("<BoltGrade>a490</BoltGrade>", "<BoltGrade>A325</BoltGrade>").Replace("<ConnectionID>C2_1</ConnectionID>", "<ConnectionID>C9_9</ConnectionID>")
                .Replace("<ConnectionID>C1_1</ConnectionID><IsApplied>true", "<ConnectionID>C1_1</ConnectionID><IsApplied>false");
            Assert.True(_manager.AddOriginalFile(AsStream(original), number, out var message), message);
            Assert.True(_manager.AddUpdatedFile(AsStream(updated), number, out message), message);

            var result = _manager.CompareFiles(number);

            Assert.True(result.Success, result.StatusMessage);
            Assert.Equal(number, result.ProjectNumber);
            var connections = result.Buildings[0].Connections;
            // The grade change is expected as a warning with a path relative to the connection,
            // keeping the old and new values as written, case included.
            var changed = connections.Single(c => c.ConnectionID == "C1_2").Differences.Single();
            Assert.Equal(ChangeSeverities.Warning, changed.Severity);
            Assert.Equal("ScheduleData/BoltGrade", changed.SpecificPath);
            Assert.Equal(("a490", "A325"), (changed.OldValue, changed.NewValue));
            var applied = connections.Single(c => c.ConnectionID == "C1_1");
            Assert.False(applied.IsApplied);
            Assert.Equal(ChangeSeverities.Info, applied.Differences.Single().Severity);
            // A connection missing from the update must be flagged with errors, and its single
            // difference's path is just its ID.
            var missing = connections.Single(c => c.ConnectionID == "C2_1");
            Assert.True(missing.HasErrors);
            Assert.Equal("C2_1", missing.Differences.Single().SpecificPath);
            // The second building had no edits, so its one connection reports nothing.
            Assert.Empty(result.Buildings[1].Connections.Single().Differences);
        }

        [Fact]
        public void CompareFilesWithStreamUploadsTheUpdateFirst()
        {
            var number = NewProjectNumber();
            Assert.True(_manager.AddOriginalFile(AsStream(ForProject(number)), number, out _));

            // The stream overload uploads the update before comparing; every 0.75 bolt diameter is
            // replaced, so the expected four warned connections rest on how many carry that value
            // in the sample.
            var result = _manager.CompareFiles(AsStream(ForProject(number).Replace("<BoltDiameter>0.75</BoltDiameter>", "<BoltDiameter>1</BoltDiameter>")), number);

            Assert.True(result.Success);
            Assert.Equal(4, result.Buildings.Sum(b => b.Connections.Count(c => c.HasWarnings)));
        }

        [Fact]
        public void StoredFilesComeBackUntilRemoved()
        {
            var number = NewProjectNumber();
            var original = ForProject(number);
            var updated = original.Replace("Building B", "Building C");
            Assert.True(_manager.AddOriginalFile(AsStream(original), number, out _));
            // The submit call stores the updated file, since GetUpdatedXml returns that text
            // below.
            Assert.True(_manager.SubmitToSolriVan(AsStream(updated), number, out _));

            Assert.Equal(original, _manager.GetOriginalXml(number, out var message));
            Assert.Null(message);
            Assert.Equal(updated, _manager.GetUpdatedXml(number, out _));

            Assert.True(_manager.RemoveOriginalFile(number, out _));
            Assert.True(_manager.RemoveUpdatedFile(number, out _));
            // Once removed, both getters return null with a message naming the project or the
            // updated file, and a second removal fails but still sets a message.
            Assert.Null(_manager.GetOriginalXml(number, out message));
            Assert.Contains(number, message);
            Assert.Null(_manager.GetUpdatedXml(number, out message));
            Assert.Contains("updated", message);
            Assert.False(_manager.RemoveUpdatedFile(number, out message));
            Assert.NotNull(message);
        }

        [Fact]
        public void CompareFilesFailsWithTheServersStatus()
        {
            var number = NewProjectNumber();
            // The server checks in turn for no files, only an original, only an update, and
            // mismatched numbers, and each case gets its own status code.
            var nothing = _manager.CompareFiles(number);
            Assert.False(nothing.Success);
            Assert.Equal(StatusCodes.MissingFiles, nothing.StatusCode);
            Assert.Contains(number, nothing.StatusMessage);

            _manager.AddOriginalFile(AsStream(ForProject(number)), number, out _);
            Assert.Equal(StatusCodes.MissingUpdatedFile, _manager.CompareFiles(number).StatusCode);

            var other = NewProjectNumber();
            _manager.AddUpdatedFile(AsStream(ForProject(other)), other, out _);
            Assert.Equal(StatusCodes.MissingOriginalFile, _manager.CompareFiles(other).StatusCode);

            // This stores other's file under number, so the project numbers inside the two stored
            // files disagree.
            _manager.AddUpdatedFile(AsStream(ForProject(other)), number, out _);
            Assert.Equal(StatusCodes.ProjectNumberMismatch, _manager.CompareFiles(number).StatusCode);
        }
    }
}
