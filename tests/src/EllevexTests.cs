/*
 * Exercises the core library on fresh copies of the sample project. It reads the design criteria
 * and the project through SchdualHandler, edits the project, writes it back and rereads it. It
 * also round-trips the shapes library through XmlSerializer and checks the 2D line and 4D matrix
 * helpers against hand-worked numbers. Each file-based test takes its own copy from
 * TestData.NewProject, so one test's writes never reach another. The handler's schedule id must
 * match an assembly file name in the shared app-data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Ellevex.Attributes;
using Ellevex.Common.IO;
using Ellevex.Common.Models;
using Ellevex.SPMath;
using Xunit;

namespace Tests
{
    public class EllevexTests
    {
        [Fact]
        public void ProjectFileKeepsItsValuesThroughWriteToDisk()
        {
            var xmlPath = TestData.NewProject();
            // The second item of the pair is what SchdualHandler takes as its schedule id, here
            // 1001, the name TestData gave the copied sample assembly.
            var criteria = DesignCriteria.GetDesignCriteria(xmlPath);
            Assert.Equal(("7", "1001"), (criteria.Item1, criteria.Item2));
            var handler = new SchdualHandler(criteria.Item2, TestData.AppData);
            var project = handler.ParseSched(xmlPath);
            // Editing one field before writing lets the reread show that both the edit and the
            // untouched values survive serialization.
            project.Buildings[0].Connections[1].MetaData.DetailerNotes = "checked";
            handler.WriteToDisk(project);

            // A new handler parses from disk, so nothing held by the first handler can hide a lost
            // value.
            var reread = new SchdualHandler("1001", TestData.AppData).ParseSched(xmlPath);

            Assert.Equal("detailer", reread.MetaData.UserAgreements[0].Username);
            var connection = reread.Buildings[0].Connections[1];
            Assert.Equal("checked", connection.MetaData.DetailerNotes);
            // The schedule data must come back as the sample assembly's concrete type; dynamic
            // reaches BoltGrade without a compile-time reference to that assembly.
            Assert.Equal("Ellevex.Schedules.Sample.ScheduleData", connection.ScheduleData.GetType().FullName);
            Assert.Equal("a490", ((dynamic)connection.ScheduleData).BoltGrade);
            var secondary = Assert.IsType<WideFlange>(connection.MetaData.ActualSecondaries[0]);
            Assert.Equal((Order.End, "S2", 0.38), (secondary.Order, secondary.ThirdPartyMemberID, secondary.FlangeThickness));
            Assert.Equal("Skewed beam", reread.Buildings[0].UnsupportedConnections[0].UnsupportedReason);
        }

        [Fact]
        public void ParseSchedNamesTheMissingScheduleAssembly()
        {
            // Assemblies holds no 9999.dll, so parsing must fail, and the message must name the
            // file it looked for.
            var e = Assert.Throws<FileNotFoundException>(() => new SchdualHandler("9999", TestData.AppData).ParseSched(TestData.NewProject()));
            Assert.Contains("9999.dll", e.Message);
        }

        [Fact]
        public void ShapesLibraryReadsAndWritesTheSame()
        {
            var serializer = new XmlSerializer(typeof(SerializableDictionary<MatchableCategory, List<string>>));
            var path = Path.Combine(Path.GetDirectoryName(TestData.NewProject()), "ShapesLibrary.xml");
            SerializableDictionary<MatchableCategory, List<string>> library;
            using (var stream = File.OpenRead(path))
                library = (SerializableDictionary<MatchableCategory, List<string>>)serializer.Deserialize(stream);
            Assert.Equal(new[] { "A325", "A490" }, library[MatchableCategory.BoltGrade]);

            var writer = new StringWriter();
            // Writing the loaded dictionary to text and reading it back must give an equal
            // dictionary, so reading and writing are inverses.
            serializer.Serialize(writer, library);
            var again = (SerializableDictionary<MatchableCategory, List<string>>)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(library, again);
        }

        [Fact]
        public void Line2DContainsPointsWithinToleranceAndInsideASegment()
        {
            // With both flags false this is the bounded segment (0,0)-(10,0); a point 0.07 off
            // passes 0.0762, 0.08 off fails, and points 0.5 past either end fail.
            var segment = new Line2D(new Point2D(0, 0), new Point2D(10, 0), false, false);
            Assert.True(segment.ContainsPoint(new Point2D(5, 0.07), 0.0762));
            Assert.False(segment.ContainsPoint(new Point2D(5, 0.08), 0.0762));
            Assert.False(segment.ContainsPoint(new Point2D(10.5, 0), 0.0762));
            Assert.False(segment.ContainsPoint(new Point2D(-0.5, 0), 0.0762));
            // With both flags true, a point 50 units before the start still passes, since only its
            // 0.05 offset is measured.
            Assert.True(new Line2D(new Point2D(0, 0), new Point2D(10, 0), true, true).ContainsPoint(new Point2D(-50, 0.05), 0.0762));
        }

        [Fact]
        public void MatrixRotationsFollowTheRightHandRuleAndApplyRightToLeft()
        {
            // A tolerance of 1e-9 absorbs the rounding left by cos(π/2), which is not exactly
            // zero.
            void Near(Vector3D expected, Vector3D actual) => Assert.True((expected - actual).Length < 1e-9, $"{expected} != {actual}");
            var x = new Vector3D(1, 0, 0);
            // Quarter turns take x to y about Z, y to z about X, and z to x about Y: the
            // right-hand cycle.
            Near(new Vector3D(0, 1, 0), Matrix4D.RotateZ(Math.PI / 2) * x);
            Near(new Vector3D(0, 0, 1), Matrix4D.RotateX(Math.PI / 2) * new Vector3D(0, 1, 0));
            Near(new Vector3D(1, 0, 0), Matrix4D.RotateY(Math.PI / 2) * new Vector3D(0, 0, 1));
            // RotateX turns (3,2,1) to (3,-1,2) first, then RotateZ(π) to (-3,1,2).
            Near(new Vector3D(-3, 1, 2), Matrix4D.RotateZ(Math.PI) * Matrix4D.RotateX(Math.PI / 2) * new Vector3D(3, 2, 1));
        }
    }
}
