/*
 * These tests run ConnectionShim.exe under mono as a separate process on a fresh project file,
 * passing switches as quoted "-name?value" arguments. Input JSON comes from the shared Shim test
 * data, is optionally edited as text, and is written beside the project; CreateConnection results
 * are read from the file the shim writes next to it. Project changes are checked by parsing the
 * project file again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ConnectionShim;
using Ellevex.SPMath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ConnectionShimTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test has its own project; the out model
        /// is discarded.
        /// </summary>
        private readonly string _xmlPath = TestData.NewProject(out var model);

        /// <summary>
        /// Starts ConnectionShim.exe as the host does; returns its exit code and error output.
        /// </summary>
        private (int code, string error) Run(params string[] args)
        {
            // Each value is quoted so paths with spaces stay one argument.
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConnectionShim.exe"), $"\"-xml?{_xmlPath}\"", $"\"-base?{TestData.AppData}\"" }.Concat(args.Select(a => $"\"{a}\""))))
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                // Error and standard output are joined so that a failed assertion shows whatever
                // the shim printed.
                var error = process.StandardError.ReadToEnd() + process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, error);
            }
        }

        private string Incoming(Func<string, string> change = null)
        {
            // A new GUID name keeps each call's input, and the .out file written beside it, apart
            // from earlier calls.
            var path = Path.Combine(Path.GetDirectoryName(_xmlPath), Guid.NewGuid().ToString("N") + ".json");
            var json = File.ReadAllText(Path.Combine(TestData.Source, "Shim", "incoming.json"));
            // change works on the raw text, so edits made with Replace depend on the exact spacing
            // in incoming.json.
            File.WriteAllText(path, change == null ? json : change(json));
            return path;
        }

        private JObject Create(string incoming)
        {
            // A non-zero exit fails the test with the shim's output as the message; on success the
            // result is read from the input path plus .out.
            var (code, error) = Run("-command?CreateConnection", $"-incomming?{incoming}", "-connID?C1_2", "-buildingIndex?0");
            Assert.True(code == 0, error);
            return JObject.Parse(File.ReadAllText(incoming + ".out"));
        }

        [Fact]
        public void CreateConnectionWritesAnglesAndShapesFromTheInput()
        {
            var output = Create(Incoming());

            var angles = output["AngleInfos"].ToList();
            Assert.Equal(new[] { 1, 2 }, angles.Select(a => (int)a["AngleID"]));
            Assert.All(angles, a => Assert.True((bool)a["IsVertical"]));
            Assert.Equal(new[] { "W12X26", "W16X40" }, output["UpdatedSecondaries"].Select(s => (string)s["Profile"]));
            Assert.Equal("W14X90", (string)output["UpdatedPrimary"]["Profile"]);
            // The work point is level with the first beam (120) and rises by half the depth of the
            // lowest beam, the first on a tie.
            Assert.Equal(120 + 12.2 / 2, (double)output["Connection"]["Location"]["Y"], 6);

            // Depth 20 in place of 12.2 moves the expected height from 126.1 to 130, and the first
            // part's points must move with it.
            var deeper = Create(Incoming(json => json.Replace("\"Depth\": 12.2", "\"Depth\": 20.0")));
            Assert.Equal(120 + 20.0 / 2, (double)deeper["Connection"]["Location"]["Y"], 6);
            Assert.NotEqual(output["Connection"]["Parts"][0]["Points"].ToString(), deeper["Connection"]["Parts"][0]["Points"].ToString());

            // With the second beam set 10 lower, its depth (16) sets the rise.
            var lower = Create(Incoming(json =>
            {
                var input = JObject.Parse(json);
                // Setting Z on both ends lowers the beam while keeping it level.
                input["Secondaries"][1]["Shape"]["StartPoint"]["Z"] = input["Secondaries"][1]["Shape"]["EndPoint"]["Z"] = 110;
                return input.ToString();
            }));
            Assert.Equal(120 + 16.0 / 2, (double)lower["Connection"]["Location"]["Y"], 6);
        }

        [Fact]
        public void CreateConnectionFailsForAnUnknownConnection()
        {
            // No -buildingIndex is passed here; the unknown ID alone must make the shim exit
            // non-zero with this message.
            var (code, error) = Run("-command?CreateConnection", $"-incomming?{Incoming()}", "-connID?NOPE");
            Assert.NotEqual(0, code);
            Assert.Contains("Connection NOPE was not found in the SolriVan XML", error);
        }

        [Fact]
        public void UpdateMetaDataAndFreeConnectionChangeTheProjectFile()
        {
            var (code, error) = Run("-command?UpdateMetaData", $"-incomming?{Path.Combine(TestData.Source, "Shim", "metadata.json")}");
            Assert.True(code == 0, error);
            var metaData = UniversalToolsTestsAccess.Connection(_xmlPath, "C1_2");
            // Comparing one tuple checks all five values read back from the reparsed project at
            // once and prints them all on a mismatch.
            Assert.Equal(("COL-2", "S-2", true, "T-2", "2"), ((string)metaData.ActualPrimary.ThirdPartyMemberID, (string)metaData.ActualSecondaries[1].ThirdPartyMemberID, (bool)metaData.IsApplied, (string)metaData.ThirdPartyConnectionID, (string)metaData.ActualLocation.GridLine2));

            (code, error) = Run("-command?FreeConnection", "-connID?C1_2", "-buildingIndex?0");
            Assert.True(code == 0, error);
            // Only C1_2 is freed; C1_1 must stay applied, so the command touches just the named
            // connection.
            Assert.False(UniversalToolsTestsAccess.Connection(_xmlPath, "C1_2").IsApplied);
            Assert.True(UniversalToolsTestsAccess.Connection(_xmlPath, "C1_1").IsApplied);
        }

        [Fact]
        public void AngleInfoTurnsTheGivenLegsOntoTheRequiredOnes()
        {
            var vertical = new SDS2AngleInfo(new Vector3D(0, 0, 0), new Vector3D(0, 5, 0), new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1));
            Assert.True(vertical.IsVertical);
            Assert.Equal(-Math.PI / 2, vertical.RequiredRotation, 9);
            Assert.True(vertical.IsFlipped);

            var horizontal = new SDS2AngleInfo(new Vector3D(0, 0, 0), new Vector3D(5, 0, 0), new Vector3D(0, 0, -1), new Vector3D(0, -1, 0));
            Assert.False(horizontal.IsVertical);
            Assert.Equal(0, horizontal.RequiredRotation, 9);
            Assert.False(horizontal.IsFlipped);
        }
    }

    internal static class UniversalToolsTestsAccess
    {
        public static dynamic Connection(string xmlPath, string id)
        {
            // The project is reparsed with schedule 1001 and the test app-data folder; results are
            // dynamic, so member names are checked only at run time.
            dynamic project = new Ellevex.Common.IO.SchdualHandler("1001", TestData.AppData).ParseSched(xmlPath);
            foreach (var building in project.Buildings)
                foreach (var connection in building.Connections)
                    if (connection.MetaData.ConnectionID == id)
                        return connection.MetaData;
            return null;
        }
    }
}
