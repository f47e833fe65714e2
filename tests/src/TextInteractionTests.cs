/*
 * Drives two text-file interaction classes. The individual-connection class reads members from a
 * copied data.json and records apply and delete requests, which ExportFile writes to data.out. The
 * grid-matching class applies a project's matched connections into output.json. Main receives the
 * project path, the app-data folder and the output folder as arguments, in that order, from the
 * second test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UniversalTools.Models;
using UniversalTools.Models.IndivdualConnection;
using Xunit;

namespace Tests
{
    public class TextInteractionTests
    {
        [Fact]
        public void IndividualConnectionRecordsActionsAndReadsMembers()
        {
            var folder = TestData.NewFolder();
            File.Copy(Path.Combine(TestData.Source, "IndividualConnection", "data.json"), Path.Combine(folder, "data.json"));
            // The object is used through GoBetween and is cast back only for ExportFile.
            GoBetween interaction = new IndividualConnection.Models.TextInteraction(folder);

            var members = interaction.RetrieveMembers();
            Assert.Equal("COL-2", members.Primary.ID);
            Assert.Equal(new[] { "B-1", "B-2" }, members.Secondaries.Select(s => s.ID));

            interaction.ApplyConnection(new Connection { ConnectionID = "C1_2", PrimaryID = "COL-2", SecondaryIDs = members.Secondaries.Select(s => s.ID).ToList() });
            // Deleting C1_1 twice is expected to record it twice in the output, as asserted below.
            interaction.DeleteConnection("C1_1");
            interaction.DeleteConnection("C1_1");
            ((IndividualConnection.Models.TextInteraction)interaction).ExportFile();

            var written = JObject.Parse(File.ReadAllText(Path.Combine(folder, "data.out")));
            Assert.Equal(new[] { "C1_1", "C1_1" }, written["ConnectionIdsToDelete"].Select(x => (string)x));
            Assert.Equal(new[] { "B-1", "B-2" }, written["ConnectionsToApply"][0]["SecondaryIDs"].Select(x => (string)x));
        }

        /// <summary>
        /// ApplyConnections ends its process, so this runs it in a child process through this
        /// assembly's entry below.
        /// </summary>
        [Fact]
        public void GridMatchingAppliesOnlyMatchedUnappliedConnections()
        {
            var xmlPath = TestData.NewProject();
            var folder = TestData.NewFolder();
            var start = new ProcessStartInfo("mono", $"\"{typeof(TextInteractionTests).Assembly.Location}\" \"{xmlPath}\" \"{TestData.AppData}\" \"{folder}\"") { UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                // Stderr is read to the end before WaitForExit so the child cannot block on a full
                // redirected pipe.
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }

            var output = JArray.Parse(File.ReadAllText(Path.Combine(folder, "output.json")));
            // Only C1_2 is expected, in building index 0 with secondaries S1 and S2.
            var connection = Assert.Single(output);
            Assert.Equal(("C1_2", "COL-2", 0), ((string)connection["ConnectionID"], (string)connection["ColumnID"], (int)connection["BuildingIndex"]));
            Assert.Equal(new[] { "S1", "S2" }, connection["SecondaryIDs"].Select(x => (string)x));
        }

        public static void Main(string[] args)
        {
            // The arguments are the project path, then app data, then the output folder, as the
            // test passes them.
            var handler = new SolriVanProjectHandler(args[0], args[1]);
            new UniversalGridMatching.TextInteraction(args[2]).ApplyConnections(handler, 0);
        }
    }
}
