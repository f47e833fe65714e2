using System;
using System.IO;
using Ellevex.Common.Models;

namespace Tests
{
    /// <summary>
    /// Copies of tests/data for each test, and one app-data folder per process (FilePaths keeps
    /// the first folder) holding the sample schedule as Assemblies/1001.dll.
    /// </summary>
    public static class TestData
    {
        public static readonly string Source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        public static readonly string AppData = CreateAppData();

        private static string CreateAppData()
        {
            var folder = NewFolder();
            var paths = FilePaths.GetInstance(folder);
            Directory.CreateDirectory(paths.Assemblies);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleSchedule.dll"), paths.Assemblies + "1001.dll");
            return folder;
        }

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "solrivan-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A fresh copy of the sample model folder; returns the project file's path.
        /// </summary>
        public static string NewProject(out string modelFolder)
        {
            _ = AppData;
            modelFolder = NewFolder();
            var xmlFolder = Path.Combine(modelFolder, "SolriVanXML");
            Directory.CreateDirectory(xmlFolder);
            foreach (var file in Directory.GetFiles(Path.Combine(Source, "Model", "SolriVanXML")))
                File.Copy(file, Path.Combine(xmlFolder, Path.GetFileName(file)));
            return Path.Combine(xmlFolder, "Project.xml");
        }

        public static string NewProject() => NewProject(out _);

        public static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set; run ./test.sh");
    }
}
