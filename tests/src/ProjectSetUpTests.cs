/*
 * Checks that FileDataStorage loads the shapes library from a fresh project copy. It groups the
 * entries under each category's string value, keeps the category on every entry, and sorts each
 * group's names.
 */
using System.IO;
using System.Linq;
using Ellevex.Attributes;
using SDS2ProjectSetUp;
using Xunit;

namespace Tests
{
    public class ProjectSetUpTests
    {
        [Fact]
        public void FileDataStorageGroupsTheLibraryByCategorySorted()
        {
            var library = Path.Combine(Path.GetDirectoryName(TestData.NewProject()), "ShapesLibrary.xml");
            var storage = FileDataStorage.GetInstance(library);

            Assert.True(storage.IsReady);
            Assert.Equal(new[] { "W12X26", "W14X90", "W16X40", "W18X35" }, storage.Data[MatchableCategory.Member.ToStringValue()].Select(x => x.Item2));
            Assert.All(storage.Data["BoltGrade"], x => Assert.Equal(MatchableCategory.BoltGrade, x.Item1));
        }
    }
}
