/*
 * Builds an editing form from the schedule data of the first connection that has any, then applies
 * the user's edits to every connection. The constructor parses the project file, and AddGroup
 * walks the template by reflection, making a ConfigItem for each editable [DisplayOnUI] value and
 * recording the property path that leads to it. Configure parses the file again and writes only
 * the changed values along those paths into each connection's ScheduleData. It then saves the
 * project and asks the host to update connections, reporting progress through ProgressText.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Ellevex.Attributes;
using Ellevex.Common.IO;
using Ellevex.Common.Models;
using UniversalTools.Models;
using UniversalTools.Models.Configuration;

namespace UniversalTools.Views.Configuration
{
    /// <summary>
    /// The [DisplayOnUI] values of the schedule, a group per nested group, as the first connection
    /// holds them; Configure reads the project file again, writes the values the user changed to every
    /// connection and hands on to the host.
    /// </summary>
    public partial class Config : UserControl, INotifyPropertyChanged
    {
        private readonly SchdualHandler _handler;
        private readonly string _xmlPath;
        private readonly ConfigurationInteraction _interaction;
        /// <summary>
        /// Maps each item to the chain of properties from ScheduleData down to its own property,
        /// and to the value shown when the form was built. The shown value is later compared
        /// against the item's value to find edits.
        /// </summary>
        private readonly Dictionary<ConfigItem, (List<PropertyInfo> Path, object Shown)> _paths = new Dictionary<ConfigItem, (List<PropertyInfo> Path, object Shown)>();
        private string _progressText;

        public List<ConfigureGroup> Groups { get; } = new List<ConfigureGroup>();

        public string ProgressText
        {
            get => _progressText;
            set
            {
                if (_progressText == value) return;
                _progressText = value;
                RaisePropertyChanged(nameof(ProgressText));
            }
        }

        public Config(string schedNumber, string xmlPath, DataStorage dataStorage, string modelFolder, ConfigurationInteraction interaction)
        {
            _interaction = interaction;
            _handler = new SchdualHandler(schedNumber, FilePaths.GetInstance(modelFolder).AppDataFilePath);
            _xmlPath = xmlPath;
            // Only the first connection with ScheduleData is used as the template. When no
            // connection has any, no group is added and Groups stays empty.
            var template = _handler.ParseSched(xmlPath).Buildings.SelectMany(b => b.Connections).FirstOrDefault(c => c.ScheduleData != null)?.ScheduleData;
            if (template != null)
                AddGroup("General", template, new List<PropertyInfo>(), dataStorage);
            InitializeComponent();
        }

        /// <summary>
        /// Recurses into nested model values, giving each one its own group named by its
        /// DisplayOnUI text. Groups is a flat list, and a parent is added before its children. Each
        /// level copies the path and appends its own property, so sibling paths never share a list.
        /// </summary>
        private void AddGroup(string name, object obj, List<PropertyInfo> path, DataStorage dataStorage)
        {
            var group = new ConfigureGroup { GroupName = name, Items = new List<ConfigItem>() };
            Groups.Add(group);
            foreach (var prop in obj.GetType().GetProperties())
            {
                var display = prop.GetCustomAttribute<DisplayOnUI>();
                if (display == null || !display.CanDisplay || prop.GetIndexParameters().Length != 0) continue;
                var value = prop.GetValue(obj);
                var propPath = new List<PropertyInfo>(path) { prop };
                if (ScheduleWalker.IsModel(value))
                    AddGroup(display.Text, value, propPath, dataStorage);
                else if (prop.CanWrite && !(value is System.Collections.IList) && !(prop.GetCustomAttribute<IsReadOnly>()?.Value ?? false))
                {
                    var item = new ConfigItem(display.Text, value, prop.GetCustomAttribute<Matchable>()?.Category ?? MatchableCategory.None, dataStorage);
                    group.Items.Add(item);
                    _paths.Add(item, (propPath, value));
                }
            }
        }

        private void ConfigureBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each item's value is converted to its property's type with invariant culture before
            // the comparison. For example, an int shown as 3 and left as 3, or typed back as "3",
            // converts to 3, equals the shown value and is not counted as changed.
            var changed = _paths.Select(p => (p.Value.Path, p.Value.Shown, Value: Convert.ChangeType(p.Key.Value, p.Value.Path.Last().PropertyType, CultureInfo.InvariantCulture)))
                .Where(p => !Equals(p.Value, p.Shown)).ToList();
            // The file is parsed afresh, so the edits land on a new copy. Each changed value
            // overwrites that property in every connection, whatever the connection held before.
            var project = _handler.ParseSched(_xmlPath);
            foreach (var connection in project.Buildings.SelectMany(b => b.Connections).Where(c => c.ScheduleData != null))
            {
                foreach (var pair in changed)
                {
                    object owner = connection.ScheduleData;
                    // Follows every property of the path except the last, to reach the object that
                    // owns the edited property.
                    foreach (var prop in pair.Path.Take(pair.Path.Count - 1))
                        owner = prop.GetValue(owner);
                    pair.Path.Last().SetValue(owner, pair.Value);
                }
            }
            _handler.WriteToDisk(project);
            // The progress callback is marshalled onto the dispatcher before it sets ProgressText.
            _interaction.UpdateConnections(text => Dispatcher.Invoke(() => ProgressText = text));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
