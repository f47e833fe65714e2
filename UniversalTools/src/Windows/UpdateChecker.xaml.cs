/*
 * Fetches and caches the files a project needs from a remote API while a status window is shown,
 * and reports the outcome through UpdatedSucceeded. The constructor checks connectivity, picks an
 * API client by environment, reads a schedule set id and drawing version from the project file,
 * and starts CheckForUpdates without waiting. That method downloads the assembly when it is not
 * cached, then compares cached design files with the server version and replaces an outdated one.
 * Any failure clears UpdatedSucceeded and shows a message, and the window closes itself at the
 * end.
 */
namespace UniversalTools.Windows;

using global::UniversalTools.Models.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for UpdateChecker.xaml
/// </summary>
public partial class UpdateChecker : Window, INotifyPropertyChanged
{
    private readonly EllevexApiWrapper.EllevexApiManager _ellevexApiManager;
    private ErrorLogger _errorLogger;
    private Ellevex.Common.Models.FilePaths _filePaths;
    public readonly bool IsConnectedToInternet;
    /// <summary>
    /// Starts true and is only ever cleared by failures; its value is final only once the window
    /// has closed.
    /// </summary>
    public bool UpdatedSucceeded { get; private set; }

    #region props

    private string _text;
    public string Text { get { return _text; } set { if (_text == value) { return; } _text = value; RaisePropertyChanged(nameof(Text)); } }
    #endregion



    public UpdateChecker(
        string modelFolder,
        string appDataFolder,
        string xmlFilePath,
        EllevexApiWrapper.EllevexApiEnvironment ellevexApiEnvironment,
        string software = "TEKLA",
        string componentVersion = "0.0")
    {
        UpdatedSucceeded = true;
        _filePaths = Ellevex.Common.Models.FilePaths.GetInstance(appDataFolder);
        _errorLogger = ErrorLogger.GetInstance(modelFolder, _filePaths);
        this.Text = "Checking for updates";
        InitializeComponent();
        IsConnectedToInternet = CheckForInternetConnection();

        if (!IsConnectedToInternet)
        {
            MessageBox.Show("An internet connection is required to use the SolriVan Custom Component. Please contact your IT department to allow connections to SolriVan.com and all subdomains of SolriVan.com.", "SolriVan Message");
            UpdatedSucceeded = false;
            this.Close();
            return;
        }

        if (ellevexApiEnvironment == EllevexApiWrapper.EllevexApiEnvironment.Prod)
            _ellevexApiManager = new EllevexApiWrapper.EllevexApiManager(UniversalTools.Models.UriContainer.PROD_EllevexApiPass, ellevexApiEnvironment);
        else if (ellevexApiEnvironment == EllevexApiWrapper.EllevexApiEnvironment.Dev)
            _ellevexApiManager = new EllevexApiWrapper.EllevexApiManager(UniversalTools.Models.UriContainer.DEV_EllevexApiPass, ellevexApiEnvironment);

        // The project file is searched as plain text rather than parsed as XML; only the first
        // match of each element counts, and a missing element yields an empty string from the
        // unmatched group.
        var owner = System.IO.File.ReadAllText(xmlFilePath);
        var schedRegex = new System.Text.RegularExpressions.Regex("<ScheduleSetID>([0-9]+)</ScheduleSetID>");
        var drawRegex = new System.Text.RegularExpressions.Regex("<DrawingVersion>([0-9]+)</DrawingVersion>");
        var schedMatch = schedRegex.Match(owner);
        var drawMatch = drawRegex.Match(owner);

        // CheckForUpdates is async void, so the constructor returns at once and the window stays
        // open until that method closes it.
        CheckForUpdates(drawMatch.Groups[1].Value, schedMatch.Groups[1].Value, GetComponentSoftware(software), componentVersion);
    }

    private async void CheckForUpdates(
        string drawingVersion,
        string schedVersion,
        EllevexApiWrapper.Models.DesignFile.ComponentSoftware componentSoftware,
        string componentVersion)
    {
        // The assembly is cached with the schedule id as its file name, e.g. id 42 gives 42.dll in
        // the assemblies folder, and is fetched only when that file is absent.
        var assemblyFilePath = $"{_filePaths.Assemblies}{schedVersion}.dll";
        if (!System.IO.File.Exists(assemblyFilePath))
        {
            // A project file without a schedule set id has no assembly to fetch.
            var assembly = int.TryParse(schedVersion, out var schedId) ? await _ellevexApiManager.GetAssemblyByIdAsync(schedId) : null;
            if (assembly == null)
            {
                UpdatedSucceeded = false;
            }
            else
            {
                if (!System.IO.Directory.Exists(_filePaths.Assemblies))
                    System.IO.Directory.CreateDirectory(_filePaths.Assemblies);
                System.IO.File.WriteAllBytes(assemblyFilePath, assembly);
            }
        }

        if (!System.IO.Directory.Exists(_filePaths.ConnectionDesigns))
            System.IO.Directory.CreateDirectory(_filePaths.ConnectionDesigns);

        // Only .spd files are scanned; a file matches when its full path contains the drawing
        // version text.
        var designFiles = System.IO.Directory.GetFiles(_filePaths.ConnectionDesigns, "*.spd");
        var exists = false;
        // exists reflects the last matching file checked; needsUpdate is set only after a stale
        // file was deleted.
        var needsUpdate = false;
        foreach (var designFilePath in designFiles)
        {
            if (designFilePath.Contains(drawingVersion))
            {
                var fileName = System.IO.Path.GetFileName(designFilePath);
                var sections = fileName.Split(
                    new[] { '_' },
                    StringSplitOptions.RemoveEmptyEntries);

                // The local version is the second underscore-separated part with every V and .SPD
                // removed, e.g. 1234_v3.spd gives 3; a name without an underscore or with an
                // unparsable part counts as version 0.
                var fileVersionInt = 0;
                if (sections.Length > 1)
                    Int32.TryParse(
                        sections[1].ToUpper().Replace("V", "").Replace(".SPD", ""),
                        out fileVersionInt);
                var fileInfo = await _ellevexApiManager.GetDesignFileInfoAsync(drawingVersion, componentVersion, componentSoftware);

                exists = fileInfo.Exists;
                // A local file older than the server version is deleted so a fresh copy is fetched
                // below; a failed delete is logged and the scan moves on, while a successful one
                // ends the scan.
                if (fileInfo.Exists && fileVersionInt < int.Parse(fileInfo.FileVersion))
                {
                    try
                    {
                        System.IO.File.Delete(_filePaths.ConnectionDesigns + fileName);
                        needsUpdate = true;
                    }
                    catch (Exception exc)
                    {
                        _errorLogger.LogError(exc, "Deleting Design File");
                        continue;
                    }
                    break;
                }
            }
        }
        // A download happens when no cached file matched, when the server reported no file for the
        // last match, or after an outdated file was removed.
        if (!exists || needsUpdate)
        {
            var fileData = await _ellevexApiManager.GetDesignFileAsync(drawingVersion, componentVersion, componentSoftware);
            if (fileData != null)
            {
                var targetPath = _filePaths.ConnectionDesigns + fileData.FileInfo.FileName;
                // The server-supplied name is written only when it resolves inside the design
                // folder, so names with .. or an absolute path are refused and counted as a
                // failure.
                if (IsInsideFolder(_filePaths.ConnectionDesigns, targetPath))
                {
                    System.IO.File.WriteAllBytes(targetPath, fileData.Content);
                }
                else
                {
                    UpdatedSucceeded = false;
                    _errorLogger.LogError(new Exception("Design file name from server points outside the design folder"), "Getting Design File");
                }
            }
            else
            {
                UpdatedSucceeded = false;
                _errorLogger.LogError(new Exception("Design file from server was null"), "Getting Design File");
            }
        }

        if (!UpdatedSucceeded)
        {
            MessageBox.Show("Could not retrieve the required files from the server. Please contact Lormenix by signing in at solrivan.com and using the blue \"Questions, Comments, Ideas\" button.", "Lormenix Message");
        }

        // Closing goes through the dispatcher so it runs on the window's thread after the awaited
        // calls.
        this.Dispatcher.Invoke(() =>
        {
            this.Close();
        });
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void RaisePropertyChanged(string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Resolves both paths to absolute form and requires the target to be longer than the folder
    /// and start with it, ignoring case; e.g. folder designs\ with path designs\a.spd passes, while
    /// designs\..\a.spd resolves outside and fails. An empty folder means the current directory.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
        var baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." + System.IO.Path.DirectorySeparatorChar : folder);
        var full = System.IO.Path.GetFullPath(path);
        return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The site counts as reachable when a read stream opens; any exception at all counts as
    /// offline.
    /// </summary>
    private bool CheckForInternetConnection()
    {
        try
        {
            using (var client = new System.Net.WebClient())
            {
                using (var stream = client.OpenRead("https://www.solrivan.com"))
                {
                    return true;
                }
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Matches by case-insensitive substring, the first recognized name winning; any other text
    /// maps to None.
    /// </summary>
    private EllevexApiWrapper.Models.DesignFile.ComponentSoftware GetComponentSoftware(string softwareString)
    {
        if (softwareString.ToUpper().Contains("TEKLA"))
            return EllevexApiWrapper.Models.DesignFile.ComponentSoftware.Tekla;
        else if (softwareString.ToUpper().Contains("SDS2"))
            return EllevexApiWrapper.Models.DesignFile.ComponentSoftware.SDS2;
        else
            return EllevexApiWrapper.Models.DesignFile.ComponentSoftware.None;
    }

}
