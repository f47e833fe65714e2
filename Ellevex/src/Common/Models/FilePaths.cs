using System.IO;

namespace Ellevex.Common.Models
{
    /// <summary>
    /// The application-data folders, one instance per process: the first call's folder is kept.
    /// Assemblies and ConnectionDesigns end in a separator, so file names are appended directly.
    /// </summary>
    public class FilePaths
    {
        private static FilePaths _instance;

        public string AppDataFilePath { get; }
        public string Assemblies { get; }
        public string ConnectionDesigns { get; }

        private FilePaths(string appDataFolder)
        {
            AppDataFilePath = appDataFolder;
            Assemblies = Path.Combine(appDataFolder, "Assemblies") + Path.DirectorySeparatorChar;
            ConnectionDesigns = Path.Combine(appDataFolder, "ConnectionDesigns") + Path.DirectorySeparatorChar;
        }

        public static FilePaths GetInstance(string appDataFolder, string subFolder = null)
        {
            if (_instance == null)
            {
                _instance = new FilePaths(appDataFolder);
            }
            return _instance;
        }
    }
}
