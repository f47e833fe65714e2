using System;
using System.IO;
using System.Linq;

namespace UniversalTools.Models
{
    /// <summary>
    /// Wraps a FileSystemWatcher that reports last-write changes of a single file.
    /// </summary>
    public class XmlWatcher
    {
            private static XmlWatcher _instance;
            private FileSystemWatcher _watcher;
            public Action<string, WatcherChangeTypes> FileChanged;

            private XmlWatcher(string xmlFilePath)
            {
                _watcher = new FileSystemWatcher();
                // Normalises slashes so that both separators split into directory and file name,
                // for example "C:/a/b.xml" becomes directory "C:\a" with filter "b.xml".
                xmlFilePath = xmlFilePath.Replace('/', '\\');
                var path = xmlFilePath.Split(new string[] { "\\" }, System.StringSplitOptions.RemoveEmptyEntries);
                // A path with no directory part leaves an empty sequence, and Aggregate then
                // throws.
                var directory = path.Take(path.Length - 1).Aggregate((x, y) => x + @"\" + y);
                _watcher.Path = directory;
                _watcher.Filter = path[path.Length - 1];
                _watcher.NotifyFilter = NotifyFilters.LastWrite;
                _watcher.Changed += new FileSystemEventHandler(OnChanged);
                _watcher.EnableRaisingEvents = true;
            }

            /// <summary>
            /// Only the first path passed in is watched. Later calls with another path get the
            /// existing watcher back unchanged.
            /// </summary>
            public static XmlWatcher GetInstance(string xmlFilePath)
            {
                if (_instance == null)
                {
                    _instance = new XmlWatcher(xmlFilePath);
                }

                return _instance;
            }

            private void OnChanged(object source, FileSystemEventArgs e)
            {
                FileChanged?.Invoke(e.FullPath, e.ChangeType);
            }
    }
}
