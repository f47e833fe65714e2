/*
 * Wraps one FileSystemWatcher on the XML file and passes its Changed events to the FileChanged
 * delegate with the full path and change type. The instance is shared, and the path given on the
 * first GetInstance call is the one watched. Only last-write changes are reported, and
 * FileSystemWatcher raises them on a background thread.
 */
using System;
using System.IO;
using System.Linq;

namespace UniversalTools.Models
{
    public class XmlWatcher
    {
            private static XmlWatcher _instance;
            private FileSystemWatcher _watcher;
            public Action<string, WatcherChangeTypes> FileChanged;

            private XmlWatcher(string xmlFilePath)
            {
                _watcher = new FileSystemWatcher();
                // Either separator may be used, for example "C:/a/b.xml" gives directory "C:\a"
                // with filter "b.xml" on Windows.
                var fullPath = Path.GetFullPath(xmlFilePath.Replace('\\', Path.DirectorySeparatorChar));
                _watcher.Path = Path.GetDirectoryName(fullPath);
                _watcher.Filter = Path.GetFileName(fullPath);
                _watcher.NotifyFilter = NotifyFilters.LastWrite;
                _watcher.Changed += new FileSystemEventHandler(OnChanged);
                _watcher.EnableRaisingEvents = true;
            }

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
                // With no subscriber the null check drops the event.
                FileChanged?.Invoke(e.FullPath, e.ChangeType);
            }
    }
}
