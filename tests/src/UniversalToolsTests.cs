/*
 * Tests the shared tools layer against fresh copies of the sample project. It covers the metadata
 * updaters that write connection fields back to the XML, the project handler's file watching and
 * transactions, and the scanner merge. It also covers version checks, secondary sorting, error
 * logging and the API client. Several classes keep one process-wide instance, so the assembly runs
 * tests one at a time, and Reset nulls an instance's static field by reflection before a test
 * binds it to new paths. Results are checked by rereading the XML with schedule 1001 and walking
 * it through dynamic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ellevex.Common.Models;
using Ellevex.SPMath;
using EllevexApiWrapper;
using EllevexApiWrapper.Models.DesignFile;
using UniversalTools.Models;
using UniversalTools.Models.Utils;
using UniversalTools.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class UniversalToolsTests
    {
        /// <summary>
        /// Clears a process-wide instance (XmlWatcher, ErrorLogger, ...) so the next GetInstance
        /// takes this test's paths.
        /// </summary>
        internal static void Reset<T>() => typeof(T).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        /// <summary>
        /// A new handler every time makes each check see what is on disk; dynamic avoids compiling
        /// against the sample schedule's types.
        /// </summary>
        private static dynamic Read(string xmlPath) => new Ellevex.Common.IO.SchdualHandler("1001", TestData.AppData).ParseSched(xmlPath);

        /// <summary>
        /// Searches every building; Single throws when the ID is absent or repeated, which fails
        /// the test.
        /// </summary>
        private static dynamic Connection(dynamic project, string id) => ((IEnumerable<dynamic>)project.Buildings).SelectMany(b => (IEnumerable<dynamic>)b.Connections).Single(c => c.MetaData.ConnectionID == id);

        /// <summary>
        /// A wide-flange member at the origin along x; only the profile and the member ID vary
        /// between uses.
        /// </summary>
        private static Shape Beam(string profile, string id) => new WideFlange(new Vector3D(0, 0, 0), new Vector3D(1, 0, 0), 6, 12, profile, 0, 0, 0) { ThirdPartyMemberID = id };

        [Fact]
        public void UpdateMetaDataChangesAllFieldsAndReportsACountMismatch()
        {
            var xmlPath = TestData.NewProject();
            var grid = new GridInformation { GridLine1 = "C", GridLine2 = "9", Elevation = "Roof", Location = new Vector3D(1, 2, 3) };
            var updater = new MetaDataUpdater(xmlPath, "1001", TestData.AppData);

            // C1_2 gets two secondaries and succeeds. C3_1 gets one and must report Error, yet per
            // the asserts below it still saves the primary, ID and applied flag, leaving its
            // secondary's member ID null.
            var ok = updater.UpdateMetaData(Beam("W14X90", "COL-9"), new List<Shape> { Beam("W12X26", "S-8"), Beam("W12X26", "S-9") }, true, "T-9", "C1_2", grid);
            var mismatch = updater.UpdateMetaData(Beam("W14X90", "COL-7"), new List<Shape> { Beam("W12X26", "S-7") }, true, "T-7", "C3_1", grid);

            Assert.Equal(UpdateResult.Success, ok);
            Assert.Equal(UpdateResult.Error, mismatch);
            var project = Read(xmlPath);
            var c12 = Connection(project, "C1_2").MetaData;
            Assert.Equal(("COL-9", "S-9", true, "T-9"), ((string)c12.ActualPrimary.ThirdPartyMemberID, (string)c12.ActualSecondaries[1].ThirdPartyMemberID, (bool)c12.IsApplied, (string)c12.ThirdPartyConnectionID));
            // Z of 3.0 comes from the grid's Location (1,2,3).
            Assert.Equal(("C", "Roof", 3.0), ((string)c12.ActualLocation.GridLine1, (string)c12.ActualLocation.Elevation, (double)c12.ActualLocation.NumericLocation.Z));
            var c21 = Connection(project, "C3_1").MetaData;
            Assert.Equal(("COL-7", "T-7", true), ((string)c21.ActualPrimary.ThirdPartyMemberID, (string)c21.ThirdPartyConnectionID, (bool)c21.IsApplied));
            Assert.Null(c21.ActualSecondaries[0].ThirdPartyMemberID);
        }

        [Fact]
        public void UpdateIsAppliedChangesOnlyThatConnection()
        {
            var xmlPath = TestData.NewProject();
            var updater = new MetaDataUpdater(xmlPath, "1001", TestData.AppData);
            // A failed update of C1_2 leaves nothing behind for the next one.
            Assert.Equal(UpdateResult.Error, updater.UpdateSecondaries(new List<Shape>(), "C1_2"));
            // After the failed C1_2 update, C1_1 must change only IsApplied and keep its
            // third-party ID T-1.
            Assert.Equal(UpdateResult.Success, updater.UpdateIsApplied(false, "C1_1"));
            var project = Read(xmlPath);
            Assert.False(Connection(project, "C1_1").MetaData.IsApplied);
            Assert.Equal("T-1", Connection(project, "C1_1").MetaData.ThirdPartyConnectionID);
            // An unknown connection ID must give Error.
            Assert.Equal(UpdateResult.Error, new MetaDataUpdater(xmlPath, "1001", TestData.AppData).UpdateIsApplied(true, "NOPE"));

            // A batch that could not read the project leaves later single updates saving.
            updater = new MetaDataUpdater(xmlPath, "1001", TestData.AppData);
            var content = File.ReadAllText(xmlPath);
            // The text is kept first so the same file can be restored after the failed call.
            File.Delete(xmlPath);
            Assert.Equal(UpdateResult.Error, updater.UpdateMetaData(null, null, true, "T-9", "C1_1", null));
            File.WriteAllText(xmlPath, content);
            Assert.Equal(UpdateResult.Success, updater.UpdateIsApplied(true, "C1_1"));
            Assert.True(Connection(Read(xmlPath), "C1_1").MetaData.IsApplied);
        }

        [Fact]
        public void ConnectionMetaDataUpdaterWritesOnCommit()
        {
            var xmlPath = TestData.NewProject();
            var updater = new ConnectionMetaDataUpdater("unused", TestData.AppData, xmlPath);
            updater.StartTransAction();
            updater.UpdateHasUserUpdates(new Dictionary<string, bool> { ["C1_2"] = true });
            updater.UpdateThirdPartyIds(new Dictionary<string, string> { ["C1_2"] = "T-12" });
            updater.UpdateActualPrimary(new Dictionary<string, Shape> { ["C3_1"] = Beam("W14X99", "COL-31") });
            // Before CommitChanges the file is untouched, so the reread still shows HasUserUpdates
            // false.
            Assert.False(Connection(Read(xmlPath), "C1_2").MetaData.HasUserUpdates);

            updater.CommitChanges();

            var project = Read(xmlPath);
            Assert.True(Connection(project, "C1_2").MetaData.HasUserUpdates);
            Assert.Equal("T-12", Connection(project, "C1_2").MetaData.ThirdPartyConnectionID);
            Assert.Equal("W14X99", Connection(project, "C3_1").MetaData.ActualPrimary.Profile);
        }

        [Fact]
        public void ProjectHandlerFollowsOutsideWritesOutsideATransaction()
        {
            var xmlPath = TestData.NewProject();
            // The watcher is process-wide; clearing it makes this handler watch this test's file
            // and not an earlier one.
            Reset<XmlWatcher>();
            var handler = new SolriVanProjectHandler(xmlPath, TestData.AppData);
            Assert.Equal("P-100", handler.SolriVanProject.MetaData.ProjectNumber);

            File.WriteAllText(xmlPath, File.ReadAllText(xmlPath).Replace("P-100", "P-200"));
            // Polls for up to five seconds for the watcher to reload the changed file.
            Assert.True(SpinWait.SpinUntil(() => handler.SolriVanProject.MetaData.ProjectNumber == "P-200", 5000));
            Thread.Sleep(500);
            // Once the outside change is read, edits in memory are kept.
            handler.SolriVanProject.MetaData.ProjectNumber = "KEPT";
            Assert.Equal("KEPT", handler.SolriVanProject.MetaData.ProjectNumber);

            handler.StartTransAction();
            handler.SolriVanProject.MetaData.ProjectNumber = "EDITED";
            // Inside a transaction an outside write must not replace the edited model; the sleep
            // gives the watcher time to react.
            File.WriteAllText(xmlPath, File.ReadAllText(xmlPath).Replace("P-200", "P-300"));
            Thread.Sleep(500);
            Assert.Equal("EDITED", handler.SolriVanProject.MetaData.ProjectNumber);

            // Rollback drops the edit and shows the file as it now is, P-300, not the value from
            // when the transaction started.
            handler.Rollback();
            Assert.Equal("P-300", handler.SolriVanProject.MetaData.ProjectNumber);
        }

        /// <summary>
        /// The stub scanner reports one finding, C2_1 at (480,0,120), so every other connection
        /// counts as not found.
        /// </summary>
        private class Scanner : ModelConnectionScanner
        {
            public override Task<List<ScanFinding>> ScanForConnections() => Task.FromResult(new List<ScanFinding>
            {
                new ScanFinding { ConnectionID = "C2_1", Location = new Location { NumericLocation = new Vector3D(480, 0, 120) } },
            });
        }

        [Fact]
        public async Task ScannerMergeMarksFoundAndLostConnections()
        {
            var scanner = new Scanner();
            dynamic project = await scanner.UpdateSolriVanProject(await scanner.ScanForConnections(), Read(TestData.NewProject()));

            Assert.True(Connection(project, "C2_1").MetaData.IsApplied);
            Assert.False(Connection(project, "C1_1").MetaData.IsApplied);
            // C1_1 is applied in the sample but absent from the findings, so it is expected
            // unapplied and flagged as user-updated, while C1_2 stays unflagged.
            Assert.True(Connection(project, "C1_1").MetaData.HasUserUpdates);
            Assert.False(Connection(project, "C1_2").MetaData.HasUserUpdates);
        }

        [Fact]
        public void VersionCheckerComparesTheFilesVersion()
        {
            var xmlPath = TestData.NewProject();
            // The sample file compares equal to 1.0; a file with no version data must give Error,
            // not DifferentVersion.
            Assert.Equal(VersionCheckResult.SameVersion, VersionChecker.CheckVersion(xmlPath, 1.0));
            Assert.Equal(VersionCheckResult.DifferentVersion, VersionChecker.CheckVersion(xmlPath, 2.0));
            File.WriteAllText(xmlPath, "<SolriVanProject />");
            Assert.Equal(VersionCheckResult.Error, VersionChecker.CheckVersion(xmlPath, 1.0));
        }

        [Fact]
        public void SecondariesSortByDepthThenWeight()
        {
            // Shapes carry only a profile, so the order can depend on nothing else.
            List<string> Sorted(params string[] profiles) => UtilMethods.GetSortedSecondaries(profiles.Select(p => new UniversalTools.Models.IndivdualConnection.Shape { Profile = p }).ToList()).Select(s => s.Profile).ToList();
            // 12 sorts before 16 on depth, and at equal depth 12 the lighter 26 sorts before 40.
            Assert.Equal(new[] { "W12X26", "W16X40" }, Sorted("W16X40", "W12X26"));
            Assert.Equal(new[] { "W12X26", "W12X40" }, Sorted("W12X40", "W12X26"));
            // Both HSS profiles tie on 8, and 6 sorting before 4 shows the tie is not broken by
            // ascending second dimension.
            Assert.Equal(new[] { "HSS8X6X1/4", "HSS8X4X1/2" }, Sorted("HSS8X4X1/2", "HSS8X6X1/4"));
        }

        [Fact]
        public void ErrorLoggerPutsTheNewestEntryFirst()
        {
            // Only the model folder is needed; the log lands in its SolriVanXML subfolder.
            TestData.NewProject(out var modelFolder);
            Reset<ErrorLogger>();
            var logger = ErrorLogger.GetInstance(modelFolder, FilePaths.GetInstance(TestData.AppData));
            logger.LogError(new Exception("first"));
            logger.LogError(new InvalidOperationException("second", new Exception("root")), "while testing");

            var log = File.ReadAllText(Path.Combine(modelFolder, "SolriVanXML", "ErrorLog.txt"));
            // The later entry must appear earlier in the text.
            Assert.True(log.IndexOf("second") < log.IndexOf("first"));
            // The inner exception's message and the context string must both be logged.
            Assert.Contains("root", log);
            Assert.Contains("while testing", log);
        }

        [Fact]
        public async Task EllevexApiManagerReadsTheApi()
        {
            // Each call is tried with a known ID and an unknown one.
            var manager = new EllevexApiManager("test-key", EllevexApiEnvironment.Prod);

            var members = await manager.GetBuildingMembers(11);
            Assert.True(members.Succeeded);
            // The response message is JSON for a building with three columns.
            Assert.Equal(3, Newtonsoft.Json.JsonConvert.DeserializeObject<UniversalTools.Models.GridMatching.Building>(members.responseMessage).Columns.Count);
            Assert.False((await manager.GetBuildingMembers(99)).Succeeded);

            // The bytes for 1001 must equal the sample DLL that TestData copies into app data.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleSchedule.dll")), await manager.GetAssemblyByIdAsync(1001));
            Assert.Null(await manager.GetAssemblyByIdAsync(99));

            var info = await manager.GetDesignFileInfoAsync("7", "1.0", ComponentSoftware.SDS2);
            Assert.Equal((true, "2"), (info.Exists, info.FileVersion));
            Assert.False((await manager.GetDesignFileInfoAsync("8", "1.0", ComponentSoftware.SDS2)).Exists);
            var file = await manager.GetDesignFileAsync("7", "1.0", ComponentSoftware.SDS2);
            // The name pairs ID 7 with version 2, matching the FileVersion from the info call.
            Assert.Equal("7_V2.spd", file.FileInfo.FileName);
            Assert.Equal(File.ReadAllBytes(Path.Combine(TestData.Source, "Api", "7_V2.spd")), file.Content);
        }
    }
}
