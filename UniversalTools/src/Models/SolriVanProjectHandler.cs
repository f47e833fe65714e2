/*
 * Keeps a parsed copy of the schedule XML in memory in step with the file on disk. Writes reported
 * by the shared XmlWatcher mark the copy stale, and the next read of SolriVanProject parses the
 * file again. UpdateFile writes the copy back and marks the write as self-made so its own change
 * event is ignored. StartTransAction holds off reloading; CommitTransAction writes the edits and
 * Rollback rereads the file.
 */
using System.IO;
using Ellevex.Common.IO;

namespace UniversalTools.Models
{
    public class SolriVanProjectHandler
    {
            private XmlWatcher _watcher;
            private bool _selfUpdated;
            private bool _hasPendingUpdates;
            private SchdualHandler _scheduleHandler;
            private string _xmlFilePath;
            private bool _isInTransaction;

            private dynamic _solriVanProject;
            public dynamic SolriVanProject
            {
                get
                {
                    // && binds tighter than ||, so a stale copy is reparsed only outside a
                    // transaction, but a copy that is still null is always loaded.
                    if (!_isInTransaction && _hasPendingUpdates || _solriVanProject == null)
                    {
                        _solriVanProject = _scheduleHandler.ParseSched(_xmlFilePath);
                        _hasPendingUpdates = false;
                    }
                    return _solriVanProject;
                }
                set
                {
                    if (_solriVanProject != value)
                    {
                        _solriVanProject = value;
                    }
                }
            }

            public SolriVanProjectHandler(string xmlFilePath, string baseFilePath)
            {
                _xmlFilePath = xmlFilePath;
                var info = DesignCriteria.GetDesignCriteria(_xmlFilePath);
                _scheduleHandler = new SchdualHandler(info.Item2, baseFilePath);
                _watcher = XmlWatcher.GetInstance(_xmlFilePath);
                _watcher.FileChanged += FileChanged;
                _selfUpdated = false;
            }

            private void FileChanged(string fullPath, WatcherChangeTypes changeType)
            {
                // The first event after UpdateFile is this handler's own write, so it marks
                // nothing; the flag then resets so later outside writes count.
                if (!_selfUpdated)
                {
                    _hasPendingUpdates = true;
                }
                _selfUpdated = false;
            }

            public void UpdateFile(dynamic overrrideWithProject = null)
            {
                _selfUpdated = true;
                if (overrrideWithProject != null)
                {
                    _solriVanProject = overrrideWithProject;
                }
                // Writes the field directly rather than through the getter, so a pending reload
                // cannot replace unsaved edits before they reach disk.
                _scheduleHandler.WriteToDisk(_solriVanProject);
            }

            // Allows / disallows file changes when a XML change is made by the user
            public void StartTransAction()
            {
                _isInTransaction = true;
            }
            // Apply Changes to XML and allow file changes
            public void CommitTransAction()
            {
                UpdateFile();
                _isInTransaction = false;
            }
            // Ignores changes made to the XML and refreshes the SolriVanProject
            public void Rollback()
            {
                _isInTransaction = false;
                SolriVanProject = null; // Force a refresh
                SolriVanProject = _scheduleHandler.ParseSched(_xmlFilePath);
            }
    }
}
