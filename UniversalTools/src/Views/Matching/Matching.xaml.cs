/*
 * Gathers every [Matchable] string in the parsed project, lets the user map each distinct value to
 * a library name, and writes that mapping back. The constructor parses the file once and records
 * each occurrence with its owner object and property through ScheduleWalker. It builds one group
 * per category, each item starting with a case-insensitive library match. The match button
 * rewrites occurrences in those same objects, marks the project as matched, saves it and raises
 * MatchingComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Ellevex.Attributes;
using Ellevex.Common.IO;
using Ellevex.Common.Models;
using UniversalTools.Models;
using UniversalTools.Models.Matching;

namespace UniversalTools.Views.Matching
{
    /// <summary>
    /// Lists, per category, the distinct [Matchable] values of the project's connections; each is
    /// given a new value from the library, written everywhere the value stands.
    /// </summary>
    public partial class Matching : UserControl
    {
        private readonly SchdualHandler _handler;
        private readonly SolriVanProject _project;
        /// <summary>
        /// Holds each occurrence with the object that holds it, so the later write goes into the
        /// same parsed objects that are saved.
        /// </summary>
        private readonly List<(MatchableCategory category, object owner, PropertyInfo prop)> _occurrences = new List<(MatchableCategory, object, PropertyInfo)>();

        public event Action MatchingComplete;

        public List<MatchableGroup> Groups { get; }
        public DataStorage DataStorage { get; }

        public Matching(string schedNumber, string xmlPath, DataStorage dataStorage, string modelFolder)
        {
            // DataStorage has to be set before Groups is built, because FromLibrary reads it
            // there.
            DataStorage = dataStorage;
            _handler = new SchdualHandler(schedNumber, FilePaths.GetInstance(modelFolder).AppDataFilePath);
            _project = _handler.ParseSched(xmlPath);
            foreach (var building in _project.Buildings)
                foreach (var connection in building.Connections)
                    ScheduleWalker.VisitMatchables(connection, (category, owner, prop) => _occurrences.Add((category, owner, prop)));

            // Values are read as strings, and null or empty ones are dropped. Distinct works on
            // the category and value pair, so a value that appears in two connections under the
            // same category becomes one item.
            Groups = _occurrences
                .Select(x => (x.category, value: x.prop.GetValue(x.owner)?.ToString()))
                .Where(x => !string.IsNullOrEmpty(x.value))
                .Distinct()
                .GroupBy(x => x.category)
                .Select(g => new MatchableGroup
                {
                    Name = g.Key.ToStringValue(),
                    Items = g.Select(x => new MatchableItem { Category = g.Key, CurrentValue = x.value, NewValue = FromLibrary(g.Key, x.value) }).ToList()
                }).ToList();
            InitializeComponent();
        }

        /// <summary>
        /// The library's name that equals the value ignoring case, else null.
        /// </summary>
        private string FromLibrary(MatchableCategory category, string value)
        {
            // A category with no library entry gives null, so its items start with no new value.
            if (!DataStorage.Data.TryGetValue(category.ToStringValue(), out var names)) return null;
            return names.Select(x => x.Item2).FirstOrDefault(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase));
        }

        private void MatchBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only items given a non-empty new value take part.
            var picks = Groups.SelectMany(g => g.Items).Where(x => !string.IsNullOrEmpty(x.NewValue)).ToList();
            foreach (var (category, owner, prop) in _occurrences)
            {
                var current = prop.GetValue(owner)?.ToString();
                // The current text must equal the item's CurrentValue exactly, case included. The
                // first item of the same category that matches wins.
                var pick = picks.FirstOrDefault(x => x.Category == category && x.CurrentValue == current);
                if (pick != null)
                    prop.SetValue(owner, pick.NewValue);
            }
            // The project is marked as matched and saved even when nothing was picked.
            _project.MetaData.HasBeenMatched = true;
            _handler.WriteToDisk(_project);
            MatchingComplete?.Invoke();
        }
    }
}
