/*
 * Shows a detailing building, passed in through Init, next to an engineering building fetched from
 * a server API, in one Urho scene. Work that must happen on the update loop is queued on
 * _preformTempTask, and most handlers remove themselves when they are done. The public Init stores
 * its inputs and queues CreateDropDownItems. That handler reads the project, fills the drop-down
 * and sets SelectedIndex, which starts a fetch on a worker thread. When the fetch lands,
 * UpdateInit runs the full private Init the first time; on later selections it only converts,
 * shifts and redraws the new engineering building.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Ellevex.Common.IO;
using Ellevex.SPMath;
using EllevexApiWrapper;
using EllevexApiWrapper.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Urho;
using Urho.Gui;
using UniversalTools.Models.Utils;
using UniversalTools.Windows;
using Point2D = Ellevex.SPMath.Point2D;
using Task = System.Threading.Tasks.Task;
using Ellevex.Common.Models;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Application
    {

        #region Public Fields
        public System.Action<String> UpdateMessage;
        #endregion
        #region Private Fields

        private Node _cameraNode;
        private Scene _scene;
        private DropDownList _buildingsDropDown;
        private UiButton _alignIntersectionsBtn, _revertBtn, _zoomToSingleBtn, _moveMisalignedBtn, _saveBtn, _applyConnectionsBtn;
        private DateTime _clickedTime;
        private bool _enginerringBuildingsRetrievedFromServer = false;
        /// <summary>
        /// When set, UpdateDisableBuilding hides the engineering nodes that sit near detailing
        /// member ends, then clears this flag.
        /// </summary>
        private bool _disableEngBuilding = false;
        private int _selectedIndex;
        private Building _detailingBuilding, _engPortalBuilding;
        private String _xmlFilePath, _appDataFolder;
        /// <summary>
        /// _hasInit marks that the first full Init has run. _isReadyToInit is the handoff from the
        /// fetch worker to the update loop; the worker sets it only under _loadLock.
        /// </summary>
        private bool _hasInit, _isReadyToInit;
        /// <summary>
        /// Counts the fetches; only the latest may hand its building on, under _loadLock.
        /// </summary>
        private int _loadCount;
        private readonly object _loadLock = new object();
        /// <summary>
        /// 0.1524 m is 6 inches; a beam end within this distance of a column makes an intersection,
        /// and a detailing member end this near an engineering node hides that node.
        /// </summary>
        private const float _beamToColumnTolerance = 0.1524f;
        private const int _timeBetweenClicks = 500; // in milliseconds;

        private const float _speed = 0.2f;
        /// <summary>
        /// Converts elevation values to meters, e.g. 120 in * 0.0254 = 3.048 m, which Init then
        /// compares with an intersection's Y.
        /// </summary>
        private const float _inchToMeter = 0.0254f;

        private List<ActualConnection> _mismatchedIntersections;
        private List<Node> _engMemberNodes;
        private List<Node> _detailingMemberNodes;
        private List<GMPossibleConnection> _possibleConnections;
        private List<ActualConnection> _actualConnections;
        /// <summary>
        /// Set once in Init and reused by InitEngBuilding, so every engineering building fetched
        /// later lands at the same vertical offset.
        /// </summary>
        private Vector3 _extraBuildingTranslation;
        private double _translationAngle;
        private dynamic _solriVanProj;
        private int _mismatchedIndex = 0;
        private SolriVanProjectHandler _schedualHandler;
        private const float _maxSearchDistanceForDisk = 0.6096f;
        private GridMatchingInteraction _interaction;
        private Vector3 _detailingBuildingCentroid;
        private Material _green, _red, _gold;
        private Node _mouseTarget;
        private Vector3 _mouseTargetPos;
        private Node _mousePressed;
        /// <summary>
        /// Multicast delegate of deferred work. Adding the same handler twice puts two copies in
        /// the list, and each -= removes only one copy.
        /// </summary>
        private Action _preformTempTask;
        private InversectionWindow _intersectionWindow;
        private float _cameraYaw;
        private float _pitch;
        private Node _cameraRotateNode;
        private Vector3 _cameraRotatePos;
        #endregion
        public UniversalGridMatching(ApplicationOptions options) : base(options) { }

        #region Properties
        public Key KeyForOrbit { get; set; }
        /// <summary>
        /// Changing the index removes the current engineering building, disables the buttons that
        /// need a loaded building, and starts a new fetch. It does this even when the index is
        /// unchanged. CreateUI must have created the buttons before this setter runs.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                if (_engPortalBuilding != null)
                    RemoveEnginerringBuilding();
                _zoomToSingleBtn.IsDisabled = true;
                _revertBtn.IsDisabled = true;
                _saveBtn.IsDisabled = true;
                _applyConnectionsBtn.IsDisabled = true;
                WaitForLoad();
            }
        }
        /// <summary>
        /// Assigning the same list reference is ignored; otherwise the move button is enabled only
        /// when the new list has at least one entry.
        /// </summary>
        public List<ActualConnection> MismatchedIntersections
        {
            get { return _mismatchedIntersections; }
            set
            {
                if (_mismatchedIntersections == value)
                    return;
                _mismatchedIntersections = value;
                _moveMisalignedBtn.IsDisabled = value.Count == 0;
            }
        }
        #endregion

        #region Application Methods
        /// <summary>
        /// The scene and UI are built before any queued handler can touch them. UpdateInit is
        /// subscribed here and again by each WaitForLoad call.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Create Scene and Camera.
            CreateSceen();
            // Make UI pretty.
            CreateUI();
            _clickedTime = DateTime.Now;
            // Create temp task that will run on Update
            _preformTempTask += UpdateInit;
        }
        /// <summary>
        /// Several copies of this handler can be queued at once, because WaitForLoad adds one per
        /// fetch. Each branch clears _isReadyToInit first, so only the first copy to run handles a
        /// given loaded building. The second branch stays subscribed so that it can pick up later
        /// selections.
        /// </summary>
        private void UpdateInit()
        {
            if (!_hasInit && _isReadyToInit)
            {
                _hasInit = true;
                _isReadyToInit = false;
                Init();
                _preformTempTask -= UpdateInit;
            }
            else if (_hasInit && _isReadyToInit)
            {
                _isReadyToInit = false;
                InitEngBuilding();
                CreateEnginerringBuilding(false);
            }
        }
        /// <summary>
        /// Runs once per raised flag. A node is hidden together with its children if any detailing
        /// beam or column has either end within the tolerance; e.g. an end 0.1 m away hides it,
        /// while one 0.2 m away leaves it shown. The member list is rebuilt for each node.
        /// </summary>
        private void UpdateDisableBuilding()
        {
            if (_disableEngBuilding)
            {
                _disableEngBuilding = false;
                _engMemberNodes.ForEach(x =>
                {
                    var allDetailingMembers = new List<Member>(_detailingBuilding.Beams);
                    allDetailingMembers.AddRange(_detailingBuilding.Columns);
                    var indexesInRange = allDetailingMembers.Any(y => (UtilMethods.Vector3DToVector3(y.EndPoint) - x.Position).Length <= _beamToColumnTolerance || (UtilMethods.Vector3DToVector3(y.StartPoint) - x.Position).Length <= _beamToColumnTolerance);
                    if (indexesInRange)
                        x.SetDeepEnabled(false);
                });
                _preformTempTask -= UpdateDisableBuilding;
            }
        }
        /// <summary>
        /// Despite being async it has no await and runs to completion synchronously.
        /// </summary>
        public async void Init(GridMatchingInteraction interaction, string xmlFilePath, string appDataFolder, Building detailingBuilding, Key keyForOrbit)
        {
            _interaction = interaction;
            _detailingBuilding = detailingBuilding;
            _xmlFilePath = xmlFilePath;
            _appDataFolder = appDataFolder;
            this.KeyForOrbit = keyForOrbit;

            _preformTempTask += CreateDropDownItems;
            WaitForLoad();
        }

        /// <summary>
        /// Unsubscribes itself first, so it runs once. If the project handler cannot be built, it
        /// shows a message, logs the error and exits. One item is added per project building in
        /// order, so a drop-down index matches the index into Buildings that WaitForLoad uses.
        /// </summary>
        private void CreateDropDownItems()
        {
            _preformTempTask -= CreateDropDownItems;
            DesignCriteria.GetDesignCriteria(_xmlFilePath);
            string schedualLocalCopyPath = _appDataFolder;
            try
            {
                _schedualHandler = new SolriVanProjectHandler(_xmlFilePath, schedualLocalCopyPath);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"It appers that Project Configuration has not been run yet. Please run the Project Config process then try Grid Matching again.", "SolriVan Message");
                var filePaths = Ellevex.Common.Models.FilePaths.GetInstance(_appDataFolder, "");
                var logger = ErrorLogger.GetInstance(Path.GetDirectoryName(_xmlFilePath), filePaths);
                logger.LogError(ex, "Tried to create the schedual handler object.");
                Environment.Exit(0);
            }
            _solriVanProj = _schedualHandler.SolriVanProject;
            foreach (var item in _solriVanProj.Buildings)
            {
                _buildingsDropDown.AddItem(CreateText(item.Name, 12, Color.White));
            }
            SelectedIndex = 0;
        }

        /// <summary>
        /// The fetch runs on a worker thread. _isReadyToInit is set only after _engPortalBuilding
        /// is assigned, and only then does UpdateInit pick it up on the update loop. A fetch that a
        /// later selection replaced hands nothing on. A failed request exits the process.
        /// </summary>
        private void WaitForLoad()
        {
            // Init calls this before CreateDropDownItems has read the project; setting
            // SelectedIndex there starts the first fetch.
            if (_solriVanProj == null)
                return;
            int load;
            lock (_loadLock)
            {
                _isReadyToInit = false;
                // Each fetch captures its own number. For example, a selection gets load 1 and a
                // second selection bumps _loadCount to 2; when fetch 1 finishes, 1 != 2, so its
                // building is dropped. Clearing _isReadyToInit here also stops a previous,
                // unconsumed building from being picked up.
                load = ++_loadCount;
            }
            _preformTempTask += UpdateInit;
            Task.Run(async () =>
            {
                EllevexApiManager manager = new EllevexApiManager(UriContainer.PROD_EllevexApiPass, EllevexApiEnvironment.Prod);
                // SelectedIndex is read when the task runs, not when WaitForLoad was called. If
                // the ID does not parse, int.Parse throws inside the try, response stays null, and
                // the else branch exits.
                string id = _solriVanProj.Buildings[SelectedIndex].ID;
                EllevexApiResponse response = null;
                try
                {
                    response = await manager.GetBuildingMembers(int.Parse(id));
                }
                catch (Exception ex)
                {
                    // After logging, response is still null, so control reaches the exit branch
                    // below.
                    ErrorLogger.GetInstance(Path.GetDirectoryName(_xmlFilePath), Ellevex.Common.Models.FilePaths.GetInstance(_appDataFolder, "")).LogError(ex, "Tried to retrieve the building from the server.");
                }
                if (response != null && response.Succeeded)
                {
                    var building = JsonConvert.DeserializeObject<Building>(response.responseMessage);
                    lock (_loadLock)
                    {
                        if (load != _loadCount)
                            return;
                        // Assigning the building before raising the flag, inside the same lock,
                        // means UpdateInit never sees the flag without its building.
                        _engPortalBuilding = building;
                        _isReadyToInit = true;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("An error has occured recieveing data from the server. Grid Matching will now close.");
                    Environment.Exit(0);
                }
            });
        }
        /// <summary>
        /// Needs at least one detailing column, because the Min and Max calls throw on an empty
        /// sequence. The detailing units are converted before the bounds are taken, so the offset
        /// and centroid are in converted units. The engineering building is converted before it is
        /// shifted, so that both buildings share those units.
        /// </summary>
        private async void Init()
        {
            _green = ResourceCache.GetMaterial(_appDataFolder + "/Tools/Materials/Material.001.xml", true);
            _red = ResourceCache.GetMaterial(_appDataFolder + "/Tools/Materials/Material.002.xml", true);
            _gold = ResourceCache.GetMaterial(_appDataFolder + "/Tools/Materials/Material.003.xml", true);

            // Filter out all beams and columns that are not in the grid.
            var allowedMembers = GetAllowedMembers();
            _detailingBuilding = FilterOutMembers(_detailingBuilding, allowedMembers);
            // Set to the correct units.
            ChangeBuildingUnits(_detailingBuilding);
            var minX = (float)_detailingBuilding.Columns.Min(x => x.StartPoint.X) - 3;
            var maxX = (float)_detailingBuilding.Columns.Max(x => x.StartPoint.X) + 3;
            var minZ = (float)_detailingBuilding.Columns.Min(x => x.StartPoint.Z) - 3;
            var maxZ = (float)_detailingBuilding.Columns.Max(x => x.StartPoint.Z) + 3;
            var minY = (float)_detailingBuilding.Columns.Min(x => x.StartPoint.Y);
            var maxY = (float)_detailingBuilding.Columns.Max(x => x.EndPoint.Y);
            // translate the engenering building so it does not overlap with the detailing building.
            _extraBuildingTranslation = new Vector3(0, -(maxY - minY) - 20, 0);
            _detailingBuildingCentroid = new Vector3(minX + (maxX - minX) / 2, minY + (maxY-minY)/2, minZ + (maxZ - minZ) / 2);
            // change the engenering building units
            ChangeBuildingUnits(_engPortalBuilding);
            
            // Translate the Building.
            _engPortalBuilding.TranslateBuilding(new Ellevex.SPMath.Vector3D(_extraBuildingTranslation.X, _extraBuildingTranslation.Y, _extraBuildingTranslation.Z));
            // Draw Grid Lines.
            _cameraNode.Position = new Vector3(minX, 1, minZ-2);
            // Grid lines are drawn across the column bounds, padded by 3 on X and Z.
            DrawGridLines(_detailingBuilding.GridLines, minX, maxX, minZ, maxZ);
            // Draw Detailing Building.
            _detailingMemberNodes = DrawMembers(_detailingBuilding.Beams, _green, Color.Green);
            _detailingMemberNodes.AddRange(DrawMembers(_detailingBuilding.Columns, _green, Color.Green));

            // Draw all disks.
            _possibleConnections = DetectInterSections(_detailingBuilding);
            DrawDisks(DiskType.Horizontal, _possibleConnections.Select(x =>
            {
                var gridLines = new List<GridLine>();
                //2D Point of the intersection
                var closePointInBuilding = new Ellevex.SPMath.Point2D(x.Location.X, x.Location.Z);               
                var allGridLines = _detailingBuilding.GridLines;
                foreach (var gridline in allGridLines)
                {
                    // Each grid line is taken from Point1 to 100 units along Direction and
                    // flattened onto the XZ plane. The intersection belongs to that line when
                    // Line2D.ContainsPoint accepts it within 0.0762. Only the first two matches
                    // are named; an unmatched slot becomes "".
                    var endPoint = gridline.Point1 + gridline.Direction * 100d;
                    var point1 = new Point2D(gridline.Point1.X, gridline.Point1.Z);
                    var point2 = new Point2D(endPoint.X, endPoint.Z);
                    var tempLine = new Line2D(point1, point2, false, false);
                    bool contains = tempLine.ContainsPoint(closePointInBuilding, 0.0762f);
                  
                    if (contains)
                    {
                        gridLines.Add(gridline);
                    }
                }
                
                // Picks the elevation nearest the intersection's Y. For example, with 120 in and
                // 240 in and Y = 3.2, the differences are 0.152 and 2.896, so the first is chosen.
                // Because the comparison is strict, a tie keeps the earlier elevation. With null
                // or empty Elevations the name is "".
                var minElevationDifference = double.MaxValue;
                Elevation closetElevation = null;
                if (_detailingBuilding.Elevations != null)
                    foreach (var item in _detailingBuilding.Elevations)
                    {
                        var elevationDifference = System.Math.Abs(item.ElevationValue * _inchToMeter - x.Location.Y);
                        if (elevationDifference < minElevationDifference)
                        {
                            closetElevation = item;
                            minElevationDifference = elevationDifference;
                        }
                    }
                var conn = new Intersection(x.Location)
                { Beams = x.Beams, Column = x.Column, GridLine1 = gridLines.Count > 0 ? gridLines[0].Name : "",  GridLine2 = gridLines.Count > 1 ? gridLines[1].Name : "", Elevation = closetElevation?.Name ?? "" };
                return conn;
            }).ToList());

            // Create Enginerring Building
            CreateEnginerringBuilding(true);
            // Look at buildings centroid.
            var center = (_detailingBuilding.Centroid + _engPortalBuilding.Centroid) / 2;
            // The camera is backed off 100 along Z from the midpoint of both buildings and looks
            // at that midpoint.
            var pos = center;
            pos.Z -= 100;
            _cameraNode.Position = pos;
            _cameraNode.LookAt(center, Vector3.UnitY, TransformSpace.World);
        }

        /// <summary>
        /// Repeats the unit change and shift that Init applies to a new fetch, reusing the offset
        /// from the first Init without recomputing any bounds.
        /// </summary>
        private void InitEngBuilding()
        {
            ChangeBuildingUnits(_engPortalBuilding);
            _engPortalBuilding.TranslateBuilding(new Ellevex.SPMath.Vector3D(_extraBuildingTranslation.X, _extraBuildingTranslation.Y, _extraBuildingTranslation.Z));
        }

        /// <summary>
        /// Checked on each invocation of _preformTempTask until the flag is true; it then
        /// unsubscribes and draws the building once.
        /// </summary>
        private void CreateEnginerringBuildingAsync()
        {
            if (_enginerringBuildingsRetrievedFromServer)
            {
                _preformTempTask -= CreateEnginerringBuildingAsync;
                CreateEnginerringBuilding(true);
            }
        }
        #endregion
    }
}
