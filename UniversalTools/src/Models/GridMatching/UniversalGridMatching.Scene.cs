/*
 * Builds and drives a Urho 3D view of a building: scene setup, member boxes and lines, grid lines
 * clipped to a boundary rectangle, and disk markers at beam-to-column connections. CreateSceen
 * must run first, because the draw methods add nodes to _scene and the raycasts use its Octree.
 * DetectInterSections turns columns and beams into merged possible connections. DrawDisks attaches
 * each Intersection component to a clickable disk node. Each frame OnUpdate raycasts mouse clicks,
 * storing the hit in _mouseTarget for GetNodeFromScene and opening the intersection window on a
 * double click, then MoveCamera3D applies zoom, orbit and pan.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Urho;
using Urho.Extensions.Wpf;
using Urho.Gui;
using Button = Urho.Gui.Button;
using Color = Urho.Color;
using Environment = System.Environment;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Threading;
using Timer = System.Timers.Timer;
using Ellevex.SPMath;
using UniversalTools.Windows;
using UniversalTools;
using Ellevex.Common.Models;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Urho.Application
    {
        /// <summary>
        /// Release handler that passes the schedule handler and the current SelectedIndex to
        /// _interaction, which does all the work.
        /// </summary>
        private void ApplyConnections(ReleasedEventArgs args)
        {
            _interaction.ApplyConnections(_schedualHandler, SelectedIndex);
        }

        /// <summary>
        /// Waits until OnUpdate records a left click on a node that carries an Intersection
        /// component, then returns that node. _mouseTarget is cleared on entry and again before
        /// returning, so a click made before the call is never returned and the same click is never
        /// returned twice.
        /// </summary>
        private async Task<Node> GetNodeFromScene()
        {
            TimeSpan ts = new TimeSpan(0, 0, 0, 0, 16);
            _mouseTarget = null;
            while (_mouseTarget == null)
            {
                // Task.Run unwraps the delay task, so each pass waits about one 16 ms frame before
                // checking _mouseTarget again.
                await Task.Run(() => Task.Delay(ts));
            }
            Node temp = _mouseTarget;
            _mouseTarget = null;
            return temp;
        }

        private void CreateSceen()
        {
            // Create scene content
            _scene = new Scene();
            // The Octree component lets the scene render and answer the RaycastSingle queries made
            // in OnUpdate and MoveCamera3D.
            _scene.CreateComponent<Octree>();

            Node lightNode = _scene.CreateChild("light");
            lightNode.SetDirection(new Vector3(0.4f, -0.5f, 0.3f));
            lightNode.CreateComponent<Urho.Light>();
            _cameraNode = _scene.CreateChild("camera");
            Camera camera = _cameraNode.CreateComponent<Camera>();
            // Viewport 0 shows _scene through this camera; the camera node starts at the origin
            // until MoveCamera3D moves it.
            Renderer.SetViewport(0, new Viewport(_scene, camera, null));
        }

        /// <summary>
        /// Draws each member twice under one parent node placed at its start point: a thin box and
        /// a coloured line. Returns the parent nodes so a caller can later remove each member with
        /// a single Remove call. A null list gives an empty result.
        /// </summary>
        private List<Node> DrawMembers(List<Member> members, Material material, Urho.Color color)
        {
            List<Node> temp = new List<Node>();
            if (members != null)
            {
                foreach (Member member in members)
                {
                    Node n = _scene.CreateChild();
                    // The box sits on a child node so it can be scaled and rotated without
                    // affecting the line geometry on the parent.
                    Node tempNode = n.CreateChild();

                    StaticModel boxObject = tempNode.CreateComponent<StaticModel>();
                    boxObject.Model = ResourceCache.GetModel("Models/Box.mdl");
                    boxObject.SetMaterial(material);

                    Ellevex.SPMath.Vector3D pos1;
                    Ellevex.SPMath.Vector3D pos2;
                    Ellevex.SPMath.Vector3D dirVot;

                    pos1 = member.StartPoint;
                    pos2 = member.EndPoint;
                    dirVot = pos2 - pos1;

                    float dist = (float)dirVot.Length;
                    dirVot = dirVot.Normalize();

                    // The box's X axis is stretched to the member length and its cross-section is
                    // 0.03 by 0.03. For a member from (0,0,0) to (4,0,0), dist is 4, the scale is
                    // (4, 0.03, 0.03) and the child sits at (2,0,0), so the box spans the whole
                    // member.
                    tempNode.Scale = new Urho.Vector3(dist, 0.03f, 0.03f);
                    tempNode.Position += UtilMethods.Vector3DToVector3(dirVot) * dist / 2;

                    // Turns the box's stretched X axis onto the member direction.
                    tempNode.Rotation = Quaternion.FromRotationTo(new Urho.Vector3(1, 0, 0), UtilMethods.Vector3DToVector3(dirVot));

                    //create a custom geometry into the scene node
                    n.Position = UtilMethods.Vector3DToVector3(pos1);

                    // The line is built in the parent's local space, so its first vertex is the
                    // origin, which is the member's start point.
                    CustomGeometry cg = n.CreateComponent<CustomGeometry>();

                    // LineList takes vertex pairs, so each member needs exactly one pair, and each
                    // vertex gets a colour right after it is defined.
                    cg.BeginGeometry(0, PrimitiveType.LineList);
                    Material mat = new Material();
                    
                    mat.SetTechnique(0, CoreAssets.Techniques.NoTextureUnlitVCol);

                    cg.SetMaterial(mat);

                    dirVot = dirVot.Normalize();
                    n.Position = UtilMethods.Vector3DToVector3(pos1);

                    // dirVot has unit length here, so dirVot times dist is the end point relative
                    // to the start.
                    var end = UtilMethods.Vector3DToVector3(dirVot * dist);

                    cg.DefineVertex(new Urho.Vector3(0, 0, 0));
                    cg.DefineColor(color);
                    cg.DefineVertex(new Urho.Vector3(end));
                    cg.DefineColor(color);

                    cg.Commit();
                    temp.Add(n);
                }

            }
            return temp;
        }

        /// <summary>
        /// minY and maxY bound the scene's Z axis; everything is drawn flat at Y = 0. First draws
        /// the magenta boundary as four segments of a LineList, one vertex pair per edge. Then it
        /// draws each grid line clipped to that boundary, with a name label at each end.
        /// </summary>
        private void DrawGridLines(List<GridLine> lines, float minX, float maxX, float minY, float maxY)
        {
            Node tempNodeBoundry = _scene.CreateChild();
            CustomGeometry cg = tempNodeBoundry.CreateComponent<CustomGeometry>();
            cg.BeginGeometry(0, PrimitiveType.LineList);
            Material mat = new Material();
            mat.SetTechnique(0, CoreAssets.Techniques.NoTextureUnlitVCol);
            cg.SetMaterial(mat);
            cg.DefineVertex(new Urho.Vector3(minX, 0, minY));
            cg.DefineColor(Color.Magenta);
            cg.DefineVertex(new Urho.Vector3(maxX, 0, minY));
            cg.DefineColor(Color.Magenta);
            cg.DefineVertex(new Urho.Vector3(maxX, 0, minY));
            cg.DefineColor(Color.Magenta);
            cg.DefineVertex(new Urho.Vector3(maxX, 0, maxY));
            cg.DefineColor(Color.Magenta);
            cg.DefineVertex(new Urho.Vector3(maxX, 0, maxY));
            cg.DefineColor(Color.Magenta);
            cg.DefineVertex(new Urho.Vector3(minX, 0, maxY));
            cg.DefineColor(Color.Magenta);
            cg.DefineVertex(new Urho.Vector3(minX, 0, maxY));
            cg.DefineColor(Color.Magenta);
            cg.DefineVertex(new Urho.Vector3(minX, 0, minY));
            cg.DefineColor(Color.Magenta);
            cg.Commit();

            if (lines != null)
            {
                foreach (GridLine item in lines)
                {
                    Node tempNode = _scene.CreateChild();
                    CustomGeometry tempCG = tempNode.CreateComponent<CustomGeometry>();
                    tempCG.BeginGeometry(0, PrimitiveType.LineList);
                    Material tempMat = new Material();
                    tempMat.SetTechnique(0, CoreAssets.Techniques.NoTextureUnlitVCol);
                    tempCG.SetMaterial(tempMat);

                    // The grid line is extended 1000 units both ways from Point1. Each end is then
                    // slid back along the line onto the boundary rectangle.
                    var item1 = item.Point1 - item.Direction * 1000;
                    var item2 = item.Point1 + item.Direction * 1000;
                    // A line parallel to an axis keeps its other coordinate.
                    float zPerX = item.Direction.X == 0 ? 0 : (float)(item.Direction.Z / item.Direction.X);
                    float xPerZ = item.Direction.Z == 0 ? 0 : (float)(item.Direction.X / item.Direction.Z);

                    float tempItem1X = (float)item1.X;
                    float tempItem2X = (float)item2.X;
                    float tempItem1Z = (float)item1.Z;
                    float tempItem2Z = (float)item2.Z;

                    // X is clamped first and then Z. For example, with Point1 (0,0,0), direction
                    // (1,0,1), X from 0 to 10 and Z from 0 to 5, end 2 starts at (1000,1000). The
                    // X clamp moves it to (10,10), and the Z clamp then moves it to (5,5). End 1
                    // ends at (0,0).
                    if (tempItem1X < minX)
                    {
                        tempItem1Z += (minX - tempItem1X) * zPerX;
                        tempItem1X = minX;
                    }
                    if (tempItem1X > maxX)
                    {
                        tempItem1Z += (maxX - tempItem1X) * zPerX;
                        tempItem1X = maxX;
                    }
                    if (tempItem2X < minX)
                    {
                        tempItem2Z += (minX - tempItem2X) * zPerX;
                        tempItem2X = minX;
                    }
                    if (tempItem2X > maxX)
                    {
                        tempItem2Z += (maxX - tempItem2X) * zPerX;
                        tempItem2X = maxX;
                    }

                    if (tempItem1Z < minY)
                    {
                        tempItem1X += (minY - tempItem1Z) * xPerZ;
                        tempItem1Z = minY;
                    }
                    if (tempItem1Z > maxY)
                    {
                        tempItem1X += (maxY - tempItem1Z) * xPerZ;
                        tempItem1Z = maxY;
                    }
                    if (tempItem2Z < minY)
                    {
                        tempItem2X += (minY - tempItem2Z) * xPerZ;
                        tempItem2Z = minY;
                    }
                    if (tempItem2Z > maxY)
                    {
                        tempItem2X += (maxY - tempItem2Z) * xPerZ;
                        tempItem2Z = maxY;
                    }

                    tempCG.DefineVertex(new Urho.Vector3(tempItem1X, 0, tempItem1Z));
                    tempCG.DefineColor(Color.Blue);
                    tempCG.DefineVertex(new Urho.Vector3(tempItem2X, 0, tempItem2Z));
                    tempCG.DefineColor(Color.Blue);
                    tempCG.Commit();

                    // Each label gets its own scene node at a clipped end, so the name is shown at
                    // both ends of the line.
                    Node tempNode2 = _scene.CreateChild();
                    tempNode2.Position = new Urho.Vector3(tempItem1X, 0, tempItem1Z);
                    Node tempNode3 = _scene.CreateChild();
                    tempNode3.Position = new Urho.Vector3(tempItem2X, 0, tempItem2Z);
                    Text3D tempText = tempNode2.CreateComponent<Text3D>();
                    tempText.Text = item.Name;
                    tempText.SetColor(Color.White);
                    tempText.SetFont(ResourceCache.GetFont("Fonts/Anonymous Pro.ttf"), 90);
                    // RotateXyz keeps the label text turned toward the camera as the camera
                    // orbits.
                    tempText.FaceCameraMode = FaceCameraMode.RotateXyz;
                    Text3D tempText2 = tempNode3.CreateComponent<Text3D>();
                    tempText2.Text = item.Name;
                    tempText2.SetColor(Color.White);
                    tempText2.SetFont(ResourceCache.GetFont("Fonts/Anonymous Pro.ttf"), 90);
                    tempText2.FaceCameraMode = FaceCameraMode.RotateXyz;
                }
            }
        }

        /// <summary>
        /// Finds where beam ends meet columns in plan, using tolerances. Each find becomes a
        /// GMPossibleConnection, and connections closer than _maxSearchDistanceForDisk are then
        /// merged.
        /// </summary>
        private List<GMPossibleConnection> DetectInterSections(Building building)
        {
            // Local helper that accepts column ends given in either order, swapping them so min is
            // the lower height.
            bool CheckHeight(double min, double max, double check1, double check2)
            {
                if (min > max)
                {
                    double tempMin = max;
                    max = min;
                    min = tempMin;
                }
                // True when either beam end height lies within the column's height span widened by
                // _beamToColumnTolerance on both sides. For example, column ends at 3 and 0 give an
                // accepted range of -0.1524 to 3.1524.
                return (check1 >= min - _beamToColumnTolerance && check1 <= max + _beamToColumnTolerance) || (check2 >= min - _beamToColumnTolerance && check2 <= max + _beamToColumnTolerance);
            }

            List<GMPossibleConnection> tempIntersections = new List<GMPossibleConnection>();
            foreach (var column in building.Columns)
            {
                // Only the column's start point is used for the plan position, so a column is
                // treated as vertical.
                Vector2D tempPoint = new Vector2D(column.StartPoint.X, column.StartPoint.Z);
                foreach (var beam in building.Beams)
                {
                    Vector2D tempPoint2 = new Vector2D(beam.StartPoint.X, beam.StartPoint.Z);
                    Vector2D tempPoint3 = new Vector2D(beam.EndPoint.X, beam.EndPoint.Z);

                    if (column.ID == "487" && beam.ID == "555")
                    {
                        Console.WriteLine("");
                    }

                    // The beam start is tested first. The end is only tested when the start
                    // misses, so each column–beam pair yields at most one entry.
                    if ((tempPoint - tempPoint2).Length <= _beamToColumnTolerance && CheckHeight(column.StartPoint.Y, column.EndPoint.Y, beam.StartPoint.Y, beam.EndPoint.Y))
                    {
                        // The connection point takes the column's X and Z and the matching beam
                        // end's height.
                        var loc = new Urho.Vector3((float)column.StartPoint.X, (float)beam.StartPoint.Y, (float)column.StartPoint.Z);
                        // A find within _beamToColumnTolerance of an existing connection is added
                        // to it as another beam, so several beams meeting one column at one height
                        // share a connection. The Column of the first find is kept.
                        GMPossibleConnection tempIntersection = tempIntersections.FirstOrDefault(x =>
                        {
                            if ((x.Location - loc).Length <= _beamToColumnTolerance)
                            {
                                return true;
                            }
                            return false;
                        });
                        if (tempIntersection == null)
                        {
                            tempIntersections.Add(new GMPossibleConnection()
                            {
                                Column = column,
                                Beams = new List<Member>() { beam },
                                Location = loc
                            });
                        }
                        else
                        {
                            tempIntersection.Beams.Add(beam);
                        }
                    }
                    else if ((tempPoint - tempPoint3).Length <= _beamToColumnTolerance && CheckHeight(column.StartPoint.Y, column.EndPoint.Y, beam.StartPoint.Y, beam.EndPoint.Y))
                    {
                        var loc = new Urho.Vector3((float)column.StartPoint.X, (float)beam.EndPoint.Y, (float)column.StartPoint.Z);
                        GMPossibleConnection tempIntersection = tempIntersections.FirstOrDefault(x =>
                        {
                            if ((x.Location - loc).Length <= _beamToColumnTolerance)
                            {
                                return true;
                            }
                            return false;
                        });
                        if (tempIntersection == null)
                        {
                            tempIntersections.Add(new GMPossibleConnection()
                            {
                                Column = column,
                                Beams = new List<Member>() { beam },
                                Location = loc
                            });
                        }
                        else
                        {
                            tempIntersection.Beams.Add(beam);
                        }
                    }
                }
            }

            // Second pass: any two connections within _maxSearchDistanceForDisk are merged into
            // the earlier one, at the midpoint of the two locations. For example, (0,3,0) and
            // (0,3.2,0) become (0,3.1,0). Beam lists are concatenated without removing repeats,
            // and the later entry's Column is dropped.
            for (int i = 0; i < tempIntersections.Count - 1; i++)
            {
                for (int j = i + 1; j < tempIntersections.Count; j++)
                {
                    if ((tempIntersections[j].Location - tempIntersections[i].Location).Length <= _maxSearchDistanceForDisk)
                    {
                        // The midpoint is taken one pair at a time, so a third merged entry c
                        // gives ((a+b)/2 + c)/2 rather than the mean of all three.
                        tempIntersections[i].Location = (tempIntersections[i].Location + tempIntersections[j].Location) / 2f;
                        tempIntersections[i].Beams.AddRange(tempIntersections[j].Beams);
                        tempIntersections.RemoveAt(j);
                        // Stepping j back after RemoveAt keeps the entry that slid into slot j
                        // from being skipped.
                        j--;
                    }
                }
            }

            return tempIntersections;
        }

        /// <summary>
        /// Creates one disk node per intersection and returns the nodes. A Horizontal disk is green
        /// and doubled in Y. A Verticle disk is red and doubled in Z. Any other disk type gets a
        /// node with no model.
        /// </summary>
        private List<Node> DrawDisks(DiskType diskType, List<Intersection> intersections)
        {
            List<Node> temp = new List<Node>();
            foreach (var intersection in intersections)
            {
                Node tempDisk = _scene.CreateChild();

                var boxObject = tempDisk.CreateComponent<StaticModel>();
                if (diskType == GridMatching.DiskType.Horizontal)
                {
                    // Disk models are loaded from the tools folder under _appDataFolder, not from
                    // the engine's bundled resources.
                    boxObject.Model = ResourceCache.GetModel(_appDataFolder + "/Tools/Models/HorizDisk.mdl");
                    tempDisk.Scale = new Urho.Vector3(1, 2f, 1);
                    boxObject.SetMaterial(_green);
                }
                else if (diskType == GridMatching.DiskType.Verticle)
                {
                    boxObject.Model = ResourceCache.GetModel(_appDataFolder + "/Tools/Models/VertDisk.mdl");
                    tempDisk.Scale = new Urho.Vector3(1, 1, 2f);
                    boxObject.SetMaterial(_red);
                }

                tempDisk.Position = new Urho.Vector3((float)intersection.Location.X, (float)intersection.Location.Y, (float)intersection.Location.Z);
                // Attaching the Intersection component to the disk node is what lets raycast hits
                // in OnUpdate and MoveCamera3D recognise the node as a connection.
                tempDisk.AddComponent(intersection, 0);
                temp.Add(tempDisk);

            }
            return temp;
        }

        /// <summary>
        /// Removes the connection and member nodes from the scene and sets both lists to null. Both
        /// lists must be non-null when it is called.
        /// </summary>
        private void RemoveEnginerringBuilding()
        {
            foreach (ActualConnection item in _actualConnections)
            {
                item.Node.Remove();
            }
            _actualConnections = null;
            _engMemberNodes.ForEach(x => x.Remove());
            _engMemberNodes = null;
        }

        protected override void OnUpdate(float timeStep)
        {
            // An optional action set elsewhere runs once per frame here, on the engine's update
            // thread.
            if (_preformTempTask != null)
            {
                _preformTempTask();
            }

            if (Input.GetMouseButtonPress(MouseButton.Left))
            {
                // Mouse pixel coordinates are divided by the window size to give the 0..1 screen
                // coordinates GetScreenRay expects. The ray reaches 10000 units and tests
                // triangles of geometry drawables.
                Ray cameraRay = _cameraNode.GetComponent<Camera>().GetScreenRay((float)Input.MousePosition.X / Graphics.Width, (float)Input.MousePosition.Y / Graphics.Height);
                var t = _scene.GetComponent<Octree>().RaycastSingle(cameraRay, RayQueryLevel.Triangle, 10000, DrawableFlags.Geometry);

                if (t != null)
                {
                    var en = t.Value.Node.GetComponent<Intersection>();

                    // A double click is a second hit on the same node within _timeBetweenClicks
                    // milliseconds of the previous hit. It only opens the window when that node
                    // carries an Intersection.
                    if ((DateTime.Now - _clickedTime).TotalMilliseconds <= _timeBetweenClicks)
                    {
                        if (_mousePressed == t.Value.Node)
                        {
                            if (en != null)
                            {
                                // The window is a WPF object, so it is created or updated through
                                // the WPF dispatcher rather than on the engine thread. One window
                                // is reused, and its fields are refreshed on later double clicks.
                                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                                {
                                    if (_intersectionWindow == null)
                                    {
                                        _intersectionWindow = new InversectionWindow(en.ConnectionID, en.GridLine1, en.GridLine2, en.Elevation);
                                        _intersectionWindow.Closed += IntersectionWindow_Closed;
                                        _intersectionWindow.Show();
                                    }
                                    else
                                    {
                                        _intersectionWindow.ConnectionID = en.ConnectionID;
                                        _intersectionWindow.GridLine1 = en.GridLine1;
                                        _intersectionWindow.GridLine2 = en.GridLine2;
                                        _intersectionWindow.Elevation = en.Elevation;
                                    }

                                }));
                            }
                        }
                    }

                    // Only Intersection nodes become _mouseTarget, so GetNodeFromScene resolves
                    // only on connection disks. Other hits leave the previous target unchanged.
                    if (en != null)
                    {
                        _mouseTarget = t.Value.Node;
                        _mouseTargetPos = t.Value.Position;
                        _mousePressed = t.Value.Node;
                    }

                    // The click time is reset on every hit, even a hit on a non-Intersection node.
                    _clickedTime = DateTime.Now;
                }
                else
                {
                    _mouseTarget = null;
                }

            }

            // The orbit pivot is picked on the first frame the orbit key and middle button are
            // both held over geometry. It stays fixed until either is released.
            if (Input.GetKeyDown(KeyForOrbit) && Input.GetMouseButtonDown(MouseButton.Middle))
            {
                if (_cameraRotateNode == null)
                {
                    Ray cameraRay = _cameraNode.GetComponent<Camera>().GetScreenRay((float)Input.MousePosition.X / Graphics.Width, (float)Input.MousePosition.Y / Graphics.Height);
                    var t = _scene.GetComponent<Octree>().RaycastSingle(cameraRay, RayQueryLevel.Triangle, 10000, DrawableFlags.Geometry);
                    if (t != null)
                    {
                        _cameraRotateNode = t.Value.Node;
                        _cameraRotatePos = t.Value.Position;
                    }
                }
            }
            else
            {
                _cameraRotateNode = null;
            }

            MoveCamera3D(timeStep);
        }

        /// <summary>
        /// Unsubscribes and clears the field so the next double click creates a fresh window.
        /// </summary>
        private void IntersectionWindow_Closed(object sender, EventArgs e)
        {
            _intersectionWindow.Closed -= IntersectionWindow_Closed;
            _intersectionWindow = null;
        }

        /// <summary>
        /// Applies wheel zoom every frame, then either orbits around the stored pivot or pans with
        /// the middle button.
        /// </summary>
        protected void MoveCamera3D(float timeStep)
        {
            Ray cameraRay = _cameraNode.GetComponent<Camera>().GetScreenRay((float)Input.MousePosition.X / Graphics.Width, (float)Input.MousePosition.Y / Graphics.Height);
            var t = _scene.GetComponent<Octree>().RaycastSingle(cameraRay, RayQueryLevel.Triangle, 10000, DrawableFlags.Geometry);
            if (t != null)
            {
                // Over a connection disk, zoom moves toward that disk instead of straight ahead.
                if (t.Value.Node.GetComponent<Intersection>() != null)
                {
                    Urho.Vector3 dirVec = t.Value.Node.Position - _cameraNode.Position;

                    var tempLength = dirVec.Length;
                    // Within 3 units the step is 6% of the remaining offset per wheel notch, so
                    // the camera eases in instead of passing the disk. Farther out, the step is
                    // one unit per notch: with the disk 10 units away and a wheel value of 1, the
                    // camera moves 1 unit toward it.
                    if (tempLength <= 3)
                    {
                        dirVec *= 0.06f;
                    }
                    else
                    {
                        dirVec.Normalize();
                    }

                    _cameraNode.Position += dirVec * _speed * Input.MouseMoveWheel / _speed;
                }
                else
                {
                    _cameraNode.Position += _cameraNode.Direction * Input.MouseMoveWheel / _speed;
                }
            }
            else
            {
                _cameraNode.Position += _cameraNode.Direction * Input.MouseMoveWheel / _speed;
            }

            if (Input.GetKeyDown(KeyForOrbit) && Input.GetMouseButtonDown(MouseButton.Middle) && _cameraRotateNode != null)
            {
                if (Input.MouseMove != Input.MousePosition)
                {
                    // Horizontal mouse movement orbits about the camera's up axis and vertical
                    // movement about its right axis, both around the pivot.
                    _cameraNode.RotateAround(_cameraRotatePos, Quaternion.FromAxisAngle(_cameraNode.Up, Input.MouseMoveX * _speed), TransformSpace.World);
                    _cameraNode.RotateAround(_cameraRotatePos, Quaternion.FromAxisAngle(_cameraNode.Right, Input.MouseMoveY * _speed), TransformSpace.World);
                    _cameraNode.Rotate(Quaternion.FromAxisAngle(_cameraNode.Direction, -UtilMethods.RadToDegree(_cameraNode.Rotation.Z) * _speed), TransformSpace.Local);
                    // LookAt with world up re-aims the camera at the pivot and levels it after the
                    // rotations.
                    _cameraNode.LookAt(_cameraRotatePos, Urho.Vector3.Up, TransformSpace.World);
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(MouseButton.Middle))
                {
                    // Panning moves in the camera's own plane. X is negated and Y is not, so the
                    // scene follows the cursor as it is dragged.
                    _cameraNode.Position += _cameraNode.Rotation * new Urho.Vector3(-Input.MouseMove.X * _speed * 0.6f, Input.MouseMove.Y * _speed * 0.6f, 0);
                }
            }
        }
    }
}
