/*
 * Builds a WPF window for editing one connection of a schedule project. The constructor loads a
 * shapes library, or an empty list per category if none exists. It then reads the schedule file
 * named in XMLFilePath.txt, parses it with SchdualHandler and picks the connection whose
 * ConnectionID matches the id. CreateUI walks that connection's ScheduleData by reflection: marked
 * scalar properties become label/input rows, Ellevex-typed values become tabs and nested group
 * boxes, and per-beam properties become horizontal lists sorted by Order. Each input binds through
 * a dotted path built during the walk, so edits land in the parsed project object, which
 * modify_Click writes to disk before raising Modify. All labels share one width through
 * LabelWidth, which grows to the widest label measured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Serialization;
using Ellevex.Attributes;
using Ellevex.Common.IO;
using Ellevex.Common.Models;
using Ellevex.CommonUI.Converters;
using Ellevex.CommonUI.Controls;
using Ellevex.CommonUI.Models;
using UniversalTools.Converters;

namespace Ellevex.CommonUI
{
    /// <summary>
    /// Interaction logic for UniversalUI.xaml
    /// </summary>
    public partial class UniversalUI : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The matched connection from the parsed project; stays null until the constructor's
        /// search finds a matching ID.
        /// </summary>
        dynamic? _connection = null;
        /// <summary>
        /// Created once in the constructor for the schedule's version; it both parses the schedule
        /// and writes it back.
        /// </summary>
        SchdualHandler _sh;
        string _filePath;
        /// <summary>
        /// The whole parsed project; bound inputs edit it in place, and modify_Click writes this
        /// object to disk.
        /// </summary>
        dynamic? _solriVanProject;

        /// <summary>
        /// Widest label width measured so far; it is only ever raised, never lowered.
        /// </summary>
        double _labelWidth = 0d;
        /// <summary>
        /// Fixed width shared by every text box and combo box, in both single rows and per-beam
        /// lists.
        /// </summary>
        const double _txtBoxWidth = 150d;

        /// <summary>
        /// Allowed names per MatchableCategory, used as combo box items for properties that carry a
        /// Matchable attribute.
        /// </summary>
        SerializableDictionary<MatchableCategory, List<string>> _shapes;

        /// <summary>
        /// Raised only after the project has been written to disk.
        /// </summary>
        public event Action? Modify;
        /// <summary>
        /// Raised on cancel; nothing is written, though edits already made remain in the in-memory
        /// project.
        /// </summary>
        public event Action? Cancel;

        /// <summary>
        /// Root of every binding path built by CreateUI, which starts at
        /// "Connection.ScheduleData."; the change notification lets those bindings refresh when the
        /// connection is set.
        /// </summary>
        public dynamic? Connection
        {
            get { return _connection; }
            set
            {
                if (_connection == value) return;
                _connection = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Bound as the Width of every label, so raising it re-widens labels already built: labels
        /// measured at 80 and then 120 both end at 120.
        /// </summary>
        public double LabelWidth
        {
            get { return _labelWidth; }
            set
            {
                if (_labelWidth == value) return;
                _labelWidth = value;
                RaisePropertyChanged();
            }
        }

        List<UIKeyValue<string, object>>? _platformSpecif;

        /// <summary>
        /// Items for the platform tab's ListBox; when null, CreateUI adds no platform tab at all.
        /// </summary>
        public List<UIKeyValue<string, object>>? PlateformSpecific
        {
            get { return _platformSpecif; }
            set {
                if (_platformSpecif == value) return;
                _platformSpecif = value;
                RaisePropertyChanged();
            }
        }

        string? _platformName;

        /// <summary>
        /// The shapes must load before CreateUI, because combo boxes read _shapes.
        /// InitializeComponent must also run before CreateUI, which adds its tab control to panel
        /// as its final step.
        /// </summary>
        public UniversalUI(string modelPath, string id, string appDataFolderPath, List<UIKeyValue<string, object>>? platformSpecificBindings = null, string? platformName = null)
        {
            // Resource and inherited-value lookup above this window skips to the theme, so the
            // window does not take styles from an element that hosts it.
            InheritanceBehavior = InheritanceBehavior.SkipToThemeNext;

            PlateformSpecific = platformSpecificBindings;
            _platformName = platformName;

            // Without a library file, every category still gets a key with an empty list, so
            // _shapes[category] lookups succeed but the combos show no items.
            if(File.Exists(modelPath + "\\SolriVanXML\\ShapesLibrary.xml"))
            {
                using FileStream stream = File.OpenRead(modelPath + "\\SolriVanXML\\ShapesLibrary.xml");
                _shapes = (SerializableDictionary<MatchableCategory, List<string>>)new XmlSerializer(typeof(SerializableDictionary<MatchableCategory, List<string>>)).Deserialize(stream);
            }
            else
            {
                _shapes = new SerializableDictionary<MatchableCategory, List<string>>();
                foreach (MatchableCategory category in Enum.GetValues(typeof(MatchableCategory)))
                {
                    _shapes.Add(category, new List<string>());
                }
            }

            InitializeComponent();

            string folderPath = modelPath + "\\SolriVanXML\\";
            // The text file's content is appended to the folder path as is, so it must hold only
            // the schedule file's name relative to SolriVanXML.
            _filePath = folderPath + File.ReadAllText(folderPath + "XMLFilePath.txt");
            // Item2 of the design criteria serves as the schedule version, which is passed to
            // SchdualHandler along with the app data folder.
            string schedVersion = DesignCriteria.GetDesignCriteria(_filePath).Item2;
            _sh = new SchdualHandler(schedVersion, appDataFolderPath);
            _solriVanProject = _sh.ParseSched(_filePath);

            // The first match wins: the inner break leaves only the connection loop, and the null
            // check after it stops the building loop.
            foreach (dynamic building in _solriVanProject.Buildings)
            {
                foreach (dynamic connection in building.Connections)
                {
                    if(connection.MetaData.ConnectionID == id)
                    {
                        Connection = connection;
                        break;
                    }
                }

                if (Connection != null) break;
            }

            Title = "SolriVan Connection: " + Connection.MetaData.ConnectionID;
            // Exceptions while building controls are logged and shown in a message box. The window
            // still opens, but without the tab control, because it is added only at the end of
            // CreateUI.
            try
            {
                CreateUI(Connection.ScheduleData, "Connection.ScheduleData.");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                MessageBox.Show($"An exception has occored, please contact SolriVan Systems with the following message: {e.Message}", "SolriVan Systems Inc.");
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling setter's property name, so each setter
        /// raises its own name without passing it.
        /// </summary>
        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// bindingPath always ends in a dot, and each nested level appends a property name plus a
        /// dot. For example, a tab for property A gets "Connection.ScheduleData.A.", and a value B
        /// inside it binds to "Connection.ScheduleData.A.B".
        /// </summary>
        public void CreateUI(object obj, string bindingPath)
        {
            TabControl tabControl = new TabControl();

            TabItem baseTab = new TabItem() { Header = "General" };
            Grid grid = StartGrid();

            List<GroupingDataItem> tabs = new List<GroupingDataItem>();

            // Rows and tabs follow the order that GetProperties returns, which reflection does not
            // guarantee to be declaration order.
            PropertyInfo[] properties = obj.GetType().GetProperties();
            int buildingRow = 0;
            foreach (PropertyInfo prop in properties)
            {
                object val = prop.GetValue(obj);
                // A null value yields neither a row nor a tab, so it stays hidden even when it is
                // marked for display.
                if (val == null) continue;
                string typeName = val.GetType().FullName!;
                // This check must stay before the broader "Ellevex" check below, which would
                // otherwise turn these values into tabs.
                if (typeName.Contains("Ellevex.Common.Models")) continue; //Skip if serializable dictionary.
                // Ellevex-typed values are set aside as tab candidates here; their own DisplayOnUI
                // is checked only later, when the tabs are built.
                if (typeName.Contains("Ellevex"))
                {
                    tabs.Add(new GroupingDataItem()
                    {
                        Obj = val,
                        BindingPath = bindingPath,
                        PropertyInfo = prop
                    });
                    continue;
                }

                DisplayOnUI? displayOn = prop.GetCustomAttribute<DisplayOnUI>();
                // Scalars appear only with DisplayOnUI and CanDisplay set; a missing IsReadOnly
                // attribute leaves the input editable.
                if (displayOn == null || !displayOn.CanDisplay) continue;
                bool isReadOnly = prop.GetCustomAttribute<IsReadOnly>()?.Value ?? false;

                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                var labelPair = BuildPropNonDataTemplate(prop, bindingPath, buildingRow, displayOn.Text, isReadOnly);
                Label lbl = labelPair.Item1;
                FrameworkElement box = labelPair.Item2;

                // Counts only the rows actually added, so skipped properties leave no gaps in the
                // grid.
                buildingRow++;
                grid.Children.Add(lbl);
                grid.Children.Add(box);
            }

            // A final star row takes the leftover height, so the Auto rows stay packed at the top.
            grid.RowDefinitions.Add(new RowDefinition());
            baseTab.Content = grid;

            // The General tab is added only if at least one scalar row was built.
            if(((Grid)baseTab.Content).Children.Count > 0)
            {
                tabControl.Items.Add(baseTab);
            }

            

            // Tabs follow General in property order; a tab is added only if its DisplayOnUI allows
            // it and its grid ended up with children.
            foreach (var tabEntry in tabs)
            {
                DisplayOnUI? localDisplay = tabEntry.PropertyInfo.GetCustomAttribute<DisplayOnUI>();
                if(localDisplay != null && localDisplay.CanDisplay)
                {
                    TabItem tabMain = BuildTabNonDataTemplate(tabEntry.Obj, tabEntry.BindingPath + tabEntry.PropertyInfo.Name + ".", localDisplay.Text);
                    if (((Grid)tabMain.Content).Children.Count > 0)
                    {
                        tabControl.Items.Add(tabMain);
                    }
                }
            }

            // The tab header is _platformName, which may be null if no name was passed in.
            if(PlateformSpecific != null)
            {
                TabItem platformSpecific = new TabItem();
                platformSpecific.Header = _platformName;

                ListBox listBox = new ListBox();
                // The binding path has no explicit source, so it resolves against the inherited
                // DataContext. Each item shows its Key in a label and hands its Value to a
                // DynamicUIElement.
                listBox.SetBinding(ListBox.ItemsSourceProperty, "PlateformSpecific");

                DataTemplate dataTemplate = new DataTemplate();
                dataTemplate.DataType = typeof(KeyValuePair<string, object>);


                FrameworkElementFactory stackPanelFactory = new FrameworkElementFactory(typeof(StackPanel));
                stackPanelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                FrameworkElementFactory labelFactory = new FrameworkElementFactory(typeof(Label));
                labelFactory.SetBinding(ContentProperty, new Binding("Key"));
                labelFactory.SetValue(Label.VerticalAlignmentProperty, VerticalAlignment.Bottom);
                FrameworkElementFactory dynUIControl = new FrameworkElementFactory(typeof(DynamicUIElement));
                dynUIControl.SetBinding(DynamicUIElement.ValueProperty, new Binding("Value"));

                stackPanelFactory.AppendChild(labelFactory);
                stackPanelFactory.AppendChild(dynUIControl);

                dataTemplate.VisualTree = stackPanelFactory;

                listBox.ItemTemplate = dataTemplate;
                platformSpecific.Content = listBox;

                tabControl.Items.Add(platformSpecific);
            }

            panel.Children.Add(tabControl);
        }

        /// <summary>
        /// Puts scalar rows first and nested group boxes below them. Unlike CreateUI, any non-null
        /// Ellevex-typed value becomes a group here, with or without DisplayOnUI, and the
        /// Common.Models filter is not applied.
        /// </summary>
        private TabItem BuildTabNonDataTemplate(object obj, string bindingPath, string name)
        {
            TabItem tab = new TabItem() { Header = name };
            Grid grid = StartGrid();

            PropertyInfo[] properties = obj.GetType().GetProperties();
            List<GroupingDataItem> groupings = new List<GroupingDataItem>();
            int row = 0;
            foreach (PropertyInfo prop in properties)
            {
                // Indexers are skipped, because GetValue without index arguments fails on them.
                if (prop.GetIndexParameters().Length != 0) continue;
                object? val = prop.GetValue(obj);
                if(val != null && val.GetType().FullName.Contains("Ellevex")) //Object
                {
                    groupings.Add(new GroupingDataItem()
                    {
                        Obj = val,
                        BindingPath = bindingPath,
                        PropertyInfo = prop
                    });
                }
                else if (val != null)
                {
                    DisplayOnUI? displayOn = prop.GetCustomAttribute<DisplayOnUI>();
                    if (displayOn == null || !displayOn.CanDisplay) continue;
                    bool isReadOnly = prop.GetCustomAttribute<IsReadOnly>()?.Value ?? false;

                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    var labelPair = BuildPropNonDataTemplate(prop, bindingPath, row, displayOn.Text, isReadOnly);
                    Label lbl = labelPair.Item1;
                    FrameworkElement box = labelPair.Item2;
                    row++;
                    grid.Children.Add(lbl);
                    grid.Children.Add(box);
                }
            }

            foreach (GroupingDataItem grouping in groupings)
            {
                // Each group box takes the next free row of the tab grid; buildingRow is passed as
                // 0, so rows inside the box restart from zero.
                GroupBox subGrouping = BuildGroupingNonDataTemplate(grouping.Obj, grouping.BindingPath + grouping.PropertyInfo.Name + ".", row, grouping.PropertyInfo, 0);
                // An empty group is dropped and uses neither a row definition nor a row index.
                if(((Grid)subGrouping.Content).Children.Count > 0)
                {
                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    grid.Children.Add(subGrouping);
                    row++;
                }
            }

            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            tab.Content = grid;

            return tab;
        }

        /// <summary>
        /// Lays out a group box in three parts: per-beam lists first, then single inputs, then
        /// nested group boxes built by recursion. The recursion stops where a value holds no
        /// further Ellevex-typed properties.
        /// </summary>
        private GroupBox BuildGroupingNonDataTemplate(object obj, string bindingPath, int row, PropertyInfo prop, int buildingRow = 0)
        {
            DisplayOnUI? displayOn = prop.GetCustomAttribute<DisplayOnUI>();
            // With no DisplayOnUI, or with CanDisplay false, the box still appears if it has
            // content, but with a blank header.
            string name = displayOn != null && displayOn.CanDisplay ? displayOn.Text : "";

            GroupBox groupBox = new GroupBox() { Header = name};
            Grid.SetRow(groupBox, row);
            // Spans all three columns of the parent grid, so nested boxes use the full width.
            Grid.SetColumnSpan(groupBox, 3);

            Grid grid = StartGrid();

            var properties = obj.GetType().GetProperties();
            List<PropertyInfo> groupings = new List<PropertyInfo>();
            List<(PropertyInfo, string)> settables = new List<(PropertyInfo, string)>();
            List<(PropertyInfo, string)> repeatPerBeam = new List<(PropertyInfo, string)>();
            foreach (var property in properties)
            {
                if (property.GetIndexParameters().Length != 0) continue;
                var val = property.GetValue(obj);
                // Ellevex types whose name contains "repeatableitem" in any case are not nested as
                // groups; they fall into the next branch and can become per-beam lists.
                if(val != null && val.GetType().FullName!.Contains("Ellevex") && !val.GetType().FullName!.ToLower().Contains("repeatableitem")) //Object
                {
                    groupings.Add(property);
                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                }
                else if (val != null)
                {
                    DoNotRepeatPerBeam? copyable = property.GetCustomAttribute<DoNotRepeatPerBeam>();
                    DisplayOnUI? propDisplayOn = property.GetCustomAttribute<DisplayOnUI>();

                    if (propDisplayOn == null || !propDisplayOn.CanDisplay) continue;
                    grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    // Only an attribute present with DoNotDuplicatePerBeam false gives a per-beam
                    // list; a missing attribute, or one set to true, gives a single input.
                    if (copyable != null && !copyable.DoNotDuplicatePerBeam)
                        repeatPerBeam.Add((property, propDisplayOn.Text));
                    else
                    {
                        settables.Add((property, propDisplayOn.Text));
                    }
                }
            }

            // Only the first list shows the Order labels, and only the last closes the bottom
            // border. With three lists, i = 0 gets the header and i = 2 gets isLast.
            bool includeHeader = true;
            for (int i = 0; i < repeatPerBeam.Count; i++)
            {
                bool isReadOnly = repeatPerBeam[i].Item1.GetCustomAttribute<IsReadOnly>()?.Value ?? false;

                var listPair = BuildPropRepeatPerBeam(repeatPerBeam[i].Item1, bindingPath, buildingRow++, includeHeader, i == repeatPerBeam.Count - 1, repeatPerBeam[i].Item2, isReadOnly);
                Label lbl = listPair.Item1;
                ListView list = listPair.Item2;
                includeHeader = false;
                grid.Children.Add(lbl);
                grid.Children.Add(list);
            }

            foreach ((PropertyInfo, string) s in settables)
            {
                var settableProp = s.Item1;
                var settableName = s.Item2;

                bool isReadOnly = settableProp.GetCustomAttribute<IsReadOnly>()?.Value ?? false;
                var labelPair = BuildPropNonDataTemplate(settableProp, bindingPath, buildingRow++, settableName, isReadOnly);
                Label label = labelPair.Item1;
                FrameworkElement box = labelPair.Item2;
                grid.Children.Add(label);
                grid.Children.Add(box);
            }

            // The row index is raised before each nested group and taken back if the group is
            // empty, so an empty group uses no index.
            foreach (var groupingProp in groupings)
            {
                var val = groupingProp.GetValue(obj);
                buildingRow++;
                var subGrouping = BuildGroupingNonDataTemplate(val!, bindingPath + groupingProp.Name + ".", buildingRow, groupingProp);
                if (((Grid)subGrouping.Content).Children.Count > 0)
                {
                    grid.Children.Add(subGrouping);
                }
                else
                {
                    buildingRow--;
                }
            }

            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            groupBox.Content = grid;

            return groupBox;
        }

        /// <summary>
        /// Builds a ListView bound to the collection at bindingPath plus p.Name. Each item is a
        /// small column that holds an optional Order label and an input bound to that item's Data.
        /// </summary>
        private (Label, ListView) BuildPropRepeatPerBeam(PropertyInfo p, string bindingPath, int row, bool includeHeader, bool isLast, string name, bool isReadOnly)
        {
            Label label = new Label()
            {
                Content = name,
                VerticalAlignment = includeHeader ? VerticalAlignment.Bottom : VerticalAlignment.Center,
                Margin = includeHeader ? new Thickness(0, 0, 0, 5) : new Thickness(0, 0, 0, 0)
            };
            double labelWidth = GetLabelWidth(label);
            if (LabelWidth < labelWidth) LabelWidth = labelWidth;
            label.SetBinding(Label.WidthProperty, new Binding("LabelWidth"));
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);

            Thickness borderThickness;

            // One list that is both first and last gets a full border. With three lists, the
            // borders are (1,1,1,0), (1,0,1,0) and (1,0,1,1), so the stacked lists read as a
            // single box.
            if (includeHeader)
            {
                borderThickness = isLast ? new Thickness(1) : new Thickness(1, 1 , 1, 0);
            }
            else
            {
                borderThickness = isLast ? new Thickness(1, 0, 1, 1) : new Thickness(1, 0, 1, 0);
            }

            ListView listView = new ListView()
            {
                BorderThickness = borderThickness,
                Focusable = false,
            };

            FrameworkElementFactory stackPanelFactory = new FrameworkElementFactory(typeof(StackPanel));
            stackPanelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            // A horizontal items panel lays the items side by side, one column per item.
            listView.ItemsPanel = new ItemsPanelTemplate(stackPanelFactory);


            DataTemplate dataTemplate = new DataTemplate();
            dataTemplate.DataType = p.GetType();
            // A vertical stack, since a template's Grid cannot take row definitions as children.
            FrameworkElementFactory itemPanel = new FrameworkElementFactory(typeof(StackPanel));

            int gridRows = 0;
            // With a header, the Order label sits above the input. Without one, the input is
            // alone.
            if (includeHeader)
            {
                FrameworkElementFactory itemOrderLabel = new FrameworkElementFactory(typeof(Label));
                itemOrderLabel.SetBinding(Label.ContentProperty, new Binding("Order"));
                itemOrderLabel.SetValue(Grid.RowProperty, gridRows++);
                itemOrderLabel.SetValue(Label.HorizontalAlignmentProperty, HorizontalAlignment.Center);

                itemPanel.AppendChild(itemOrderLabel);
            }

            Matchable? matchable = p.GetCustomAttribute<Matchable>();
            if(matchable != null)
            {
                FrameworkElementFactory itemComboBox = new FrameworkElementFactory(typeof(ComboBox));
                itemComboBox.SetBinding(ComboBox.SelectedItemProperty, new Binding("Data") { Converter = new ToUpperConverter() });
                // Every combo in a category shares the same list instance from _shapes.
                itemComboBox.SetValue(ComboBox.ItemsSourceProperty, _shapes[matchable.Category]);
                itemComboBox.SetValue(Grid.RowProperty, gridRows);
                itemComboBox.SetValue(ComboBox.WidthProperty, _txtBoxWidth);
                itemComboBox.SetValue(ComboBox.MarginProperty, new Thickness(5));
                itemComboBox.SetValue(IsEnabledProperty, !isReadOnly);
                itemPanel.AppendChild(itemComboBox);
            }
            else
            {
                FrameworkElementFactory itemTextBox = new FrameworkElementFactory(typeof(TextBox));
                itemTextBox.SetBinding(TextBox.TextProperty, new Binding("Data") { Converter = new DoubleToFractionConverter() });
                itemTextBox.SetValue(Grid.RowProperty, gridRows);
                itemTextBox.SetValue(TextBox.WidthProperty, _txtBoxWidth);
                itemTextBox.SetValue(TextBox.MarginProperty, new Thickness(5));
                itemTextBox.SetValue(IsEnabledProperty, !isReadOnly);
                itemPanel.AppendChild(itemTextBox);
            }
            

            // A relative path with no explicit source, resolved against the inherited DataContext
            // like the other input bindings.
            listView.SetBinding(ListView.ItemsSourceProperty, new Binding(bindingPath + p.Name));
            // Sorting is applied when the list loads, after ItemsSource has been bound.
            listView.Loaded += ListView_Loaded;

            dataTemplate.VisualTree = itemPanel;
            listView.ItemTemplate = dataTemplate;

            Grid.SetRow(listView, row);
            Grid.SetColumn(listView, 1);

            return (label, listView);
        }

        /// <summary>
        /// Sorts the default view of the items by Order, ascending. Only the view is sorted, so the
        /// underlying collection, and with it the saved order, is unchanged.
        /// </summary>
        private void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            var myListView = (sender as ListView)!;
            var dataView = CollectionViewSource.GetDefaultView(myListView.ItemsSource);
            CollectionView? view = (CollectionView)dataView;
            if (view != null)
            {
                view.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Builds a combo box for a Matchable property, otherwise a text box, in column 1 beside a
        /// label in column 0. Text and SelectedItem bind two-way by default, so edits flow back
        /// into the project through the converters.
        /// </summary>
        private (Label, FrameworkElement) BuildPropNonDataTemplate(PropertyInfo p, string bindingPath, int row, string displayName, bool isReadOnly)
        {
            Label lbl = new Label() { Content = displayName };
            double labelWidth = GetLabelWidth(lbl);
            if (LabelWidth < labelWidth) LabelWidth = labelWidth;
            lbl.SetBinding(Label.WidthProperty, new Binding("LabelWidth"));
            Grid.SetRow(lbl, row);
            Grid.SetColumn(lbl, 0);

            FrameworkElement box = null!;

            Matchable? matchable = p.GetCustomAttribute<Matchable>();
            if (matchable != null)
            {
                box = new ComboBox()
                {
                    Width = _txtBoxWidth,
                    IsEnabled = !isReadOnly,
                    ItemsSource = _shapes[matchable.Category]
                };
                box.SetBinding(Selector.SelectedItemProperty, new Binding(bindingPath + p.Name) { Converter = new ToUpperConverter() });
            }
            else
            {
                box = new TextBox() 
                {
                    Width = _txtBoxWidth,
                    IsEnabled = !isReadOnly
                };
                box.SetBinding(TextBox.TextProperty, new Binding(bindingPath + p.Name) { Converter = new DoubleToFractionConverter() });
            }
            Grid.SetRow(box, row);
            Grid.SetColumn(box, 1);

            return (lbl, box);
        }

        /// <summary>
        /// Gives two Auto columns for label and input and a star column that absorbs leftover
        /// width, so the first two stay compact.
        /// </summary>
        private Grid StartGrid()
        {
            return new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition()
                }
            };
        }

        /// <summary>
        /// Measuring with infinite space gives the label's natural size, and Arrange sets
        /// ActualWidth, so a label can be sized before it is in the visual tree.
        /// </summary>
        private double GetLabelWidth(Label lbl)
        {
            lbl.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            lbl.Arrange(new Rect(lbl.DesiredSize));
            return lbl.ActualWidth;
        }

        /// <summary>
        /// Writes the parsed project, already edited through the bindings, and raises Modify only
        /// after the write returns.
        /// </summary>
        private void modify_Click(object sender, RoutedEventArgs e)
        {
            _sh.WriteToDisk(_solriVanProject);
            Modify?.Invoke();
        }

        /// <summary>
        /// Writes nothing; edits stay in the in-memory project, which this window does not reload.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel?.Invoke();
        }
    }

    
}
