/*
 * Builds the toolbar for a grid-matching scene, prepares building data, and lines up the
 * engineering model with the detailing model from four picked nodes. CreateUI wires each button to
 * a handler, and five of the six buttons start disabled. Building data is trimmed to the profiles
 * that connections use and converted to meters with a Y-up orientation. AlignIntersectionsClick
 * rotates and shifts _actualConnections and _engMemberNodes, then stores the mismatches from
 * CheckAlignment. It then enables the Revert, Zoom to Single and Save buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellevex.Common.Models;
using Ellevex.SPMath;
using Urho;
using Urho.Gui;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Application
    {
        /// <summary>
        /// Controls sit in one row, each placed at the previous X plus the previous width plus one
        /// pixel. For example, Align starts at 201 and is 200 wide, so Revert starts at 402, Zoom
        /// at 503, Move at 679, Save at 855 and Apply at 936.
        /// </summary>
        private void CreateUI()
        {
            _buildingsDropDown = new DropDownList(UI.Root.Context);
            _buildingsDropDown.SetMinSize(200, 30);
            _buildingsDropDown.SetPosition(0, 0);
            _buildingsDropDown.ResizePopup = true;

            var uiStyle = ResourceCache.GetXmlFile("UI/DefaultStyle.xml");
            _buildingsDropDown.SetStyleAuto(uiStyle);
            _buildingsDropDown.PlaceholderText = "Pick a building";
            // Maps the picked dropdown text back to an index in _solriVanProj.Buildings by
            // matching names. With duplicate names the first match wins, and with no match
            // SelectedIndex keeps its old value.
            _buildingsDropDown.ItemSelected += args =>
            {
                // The cast assumes every dropdown item was added as a Text element.
                var selection = (Text) _buildingsDropDown.GetItem((uint) args.Selection);

                var i = 0;
                foreach (var building in _solriVanProj.Buildings)
                {
                    if (building.Name == selection.Value)
                    {
                        SelectedIndex = i;
                        break;
                    }
                    i++;
                }
            };
            UI.Root.AddChild(_buildingsDropDown);

            _alignIntersectionsBtn = new UiButton();
            _alignIntersectionsBtn.Position = new IntVector2(201, 0);
            _alignIntersectionsBtn.Text = CreateText("Align Intersections", 12, Color.Black);
            _alignIntersectionsBtn.Clicked += AlignIntersectionsClick;
            _alignIntersectionsBtn.SetSize(200, 30);
            UI.Root.AddChild(_alignIntersectionsBtn);

            _revertBtn = new UiButton();
            _revertBtn.Position = new IntVector2(402, 0);
            _revertBtn.Text = CreateText("Revert", 12, Color.Black);
            _revertBtn.Clicked += RevertClick;
            _revertBtn.SetSize(100, 30);
            _revertBtn.IsDisabled = true;
            UI.Root.AddChild(_revertBtn);

            _zoomToSingleBtn = new UiButton();
            _zoomToSingleBtn.Position = new IntVector2(503, 0);
            _zoomToSingleBtn.Text = CreateText("Zoom to Single", 12, Color.Black);
            _zoomToSingleBtn.Clicked += ZoomToSingle;
            _zoomToSingleBtn.SetSize(175, 30);
            _zoomToSingleBtn.IsDisabled = true;
            UI.Root.AddChild(_zoomToSingleBtn);

            _moveMisalignedBtn = new UiButton();
            _moveMisalignedBtn.Position = new IntVector2(679, 0);
            _moveMisalignedBtn.Text = CreateText("Move Misaligned", 12, Color.Black);
            _moveMisalignedBtn.Clicked += MoveMisaligned;
            _moveMisalignedBtn.SetSize(175, 30);
            _moveMisalignedBtn.IsDisabled = true;
            UI.Root.AddChild(_moveMisalignedBtn);

            _saveBtn = new UiButton();
            _saveBtn.Position = new IntVector2(855, 0);
            _saveBtn.Text = CreateText("Save", 12, Color.Black);
            _saveBtn.Clicked += Save;
            _saveBtn.SetSize(80, 30);
            _saveBtn.IsDisabled = true;
            UI.Root.AddChild(_saveBtn);

            _applyConnectionsBtn = new UiButton();
            _applyConnectionsBtn.Position = new IntVector2(936, 0);
            _applyConnectionsBtn.Text = CreateText("Apply Connections", 12, Color.Black);
            _applyConnectionsBtn.Clicked += ApplyConnections;
            _applyConnectionsBtn.SetSize(200, 30);
            _applyConnectionsBtn.IsDisabled = true;
            UI.Root.AddChild(_applyConnectionsBtn);

        }

        /// <summary>
        /// Removes beams and columns in place, on the passed object, when their upper-cased profile
        /// is not in allowedMemSizes, so that list must hold upper-case names. For example, beams
        /// W10, w12 and X with the list W10 and W12 keep W10 and w12.
        /// </summary>
        private Building FilterOutMembers(Building mems, List<string> allowedMemSizes)
        {
            for (var i = 0; i < mems.Beams.Count; i++)
                if (!allowedMemSizes.Contains(mems.Beams[i].Profile.ToUpper()))
                    mems.Beams.RemoveAt(i--);
            for (var i = 0; i < mems.Columns.Count; i++)
                if (!allowedMemSizes.Contains(mems.Columns[i].Profile.ToUpper()))
                    mems.Columns.RemoveAt(i--);
            return mems;
        }

        /// <summary>
        /// Mutates the building in place. Points are scaled from building.UnitType to meters and
        /// then reoriented, but gridline directions are only reoriented, since they carry no
        /// length.
        /// </summary>
        private void ChangeBuildingUnits(Building building)
        {
            Vector3D ToMeter(Vector3D toChacnge)
            {
                return new Vector3D(UtilMethods.ConvertToMeter<double>(toChacnge.X, building.UnitType), UtilMethods.ConvertToMeter<double>(toChacnge.Y, building.UnitType), UtilMethods.ConvertToMeter<double>(toChacnge.Z, building.UnitType));
            }
            Vector3D ChangeOrientation(Vector3D toChange)
            {
                var ret = toChange;
                // Z-up input goes through the combined matrix rotation, a quarter turn about X and
                // a half turn about Z. Y-up input is returned unchanged.
                if (building.UpDirection == UpDirection.Z)
                    ret = Matrix4D.RotateZ(Math.PI) * Matrix4D.RotateX(Math.PI / 2) * ret;
                else if (building.UpDirection == UpDirection.X)
                {
                    // Two axis swaps turn (x, y, z) into (-z, x, -y). For example (1, 0, 0)
                    // becomes (0, 0, 1) and then (0, 1, 0), so the old X-up axis ends up as Y.
                    ret = new Vector3D(-ret.Z, ret.Y, ret.X);
                    ret = new Vector3D(ret.X, ret.Z, -ret.Y);
                }

                return ret;
            }
            void ModifiyMembers(List<Member> members)
            {
                foreach (var mem in members)
                {
                    mem.StartPoint = ChangeOrientation(ToMeter(mem.StartPoint));
                    mem.EndPoint = ChangeOrientation(ToMeter(mem.EndPoint));
                }
            }

            ModifiyMembers(building.Beams);
            ModifiyMembers(building.Columns);
            // Only gridlines are null-checked here; Beams and Columns must be non-null lists.
            if (building.GridLines != null)
            {
                foreach (var gridline in building.GridLines)
                {
                    gridline.Point1 = ChangeOrientation(ToMeter(gridline.Point1));
                    gridline.Direction = ChangeOrientation(gridline.Direction);
                }
            }
        }

        /// <summary>
        /// Gathers every secondary and primary profile from all connections of all buildings,
        /// upper-cased so FilterOutMembers can compare them directly. A primary with a null profile
        /// adds a null entry.
        /// </summary>
        private List<string> GetAllowedMembers()
        {
            var allowedIntMems = new List<string>();
            foreach (var building in _solriVanProj.Buildings)
                foreach (var con in building.Connections)
                {
                    foreach (Shape sh in con.MetaData.Secondaries)
                        allowedIntMems.Add(sh.Profile.ToUpper());
                    allowedIntMems.Add(con.MetaData.Primary.Profile?.ToUpper());
                }

            // Distinct drops the repeats that arise when many connections share a profile.
            allowedIntMems = allowedIntMems.Distinct().ToList();
            return allowedIntMems;
        }

        private Text CreateText(string text, float fontSize, Color color)
        {
            var textBox = new Text();
            textBox.Value = text;
            textBox.HorizontalAlignment = HorizontalAlignment.Center;
            textBox.VerticalAlignment = VerticalAlignment.Center;
            textBox.SetColor(color);
            textBox.SetFont(ResourceCache.GetFont("Fonts/Anonymous Pro.ttf"), fontSize);
            return textBox;
        }

        /// <summary>
        /// async void, so four sequential awaits collect the picks: two engineering nodes, then two
        /// detailing nodes. Each picked node must carry a StaticModel. Each one is shown in gold
        /// until the angle is computed, and then its old material is put back.
        /// </summary>
        private async void AlignIntersectionsClick(Urho.Gui.ReleasedEventArgs args)
        {
            UpdateMessage?.Invoke("Please pick two XML intersections");
            args.Element.SetColor(Color.White);

            var endPortalData1 = await GetNodeFromScene();
            var p1 = endPortalData1.GetComponent<StaticModel>();
            var endPortalData1OldMat = p1.GetMaterial();
            p1.SetMaterial(_gold);

            var endPortalData2 = await GetNodeFromScene();
            var p2 = endPortalData2.GetComponent<StaticModel>();
            var endPortalData2OldMat = p2.GetMaterial();
            p2.SetMaterial(_gold);

            UpdateMessage?.Invoke("Please pick two detailing intersections");

            var detailing1 = await GetNodeFromScene();
            var p3 = detailing1.GetComponent<StaticModel>();
            var detailing1OldMat = p3.GetMaterial();
            p3.SetMaterial(_gold);

            var detailing2 = await GetNodeFromScene();
            var p4 = detailing2.GetComponent<StaticModel>();
            var detailing2OldMat = p4.GetMaterial();
            p4.SetMaterial(_gold);

            var r = endPortalData2.Position - endPortalData1.Position;
            var rP = detailing2.Position - detailing1.Position;
            // The rotation angle comes from the vector between the two engineering picks and the
            // vector between the two detailing picks, so picks must be made in matching order. If
            // both picks in a pair are the same node, the vector is zero. Its sign follows the turn
            // from r onto rP, so that the negated angle below turns r onto rP either way round.
            _translationAngle = Vector3D.AngleBetweenVectorsWithSign(new Vector3D(r.X, r.Y, r.Z), new Vector3D(rP.X, rP.Y, rP.Z), new Vector3D(0, -1, 0));
            p1.SetMaterial(endPortalData1OldMat);
            p2.SetMaterial(endPortalData2OldMat);
            p3.SetMaterial(detailing1OldMat);
            p4.SetMaterial(detailing2OldMat);

            // Rotation happens about the engineering building centroid before the translation. The
            // angle in radians is negated and changed to degrees for FromAxisAngle, so 0.5 rad
            // becomes about -28.65 degrees.
            var center = _engPortalBuilding.Centroid;
            _actualConnections.ForEach(x => x.Node.RotateAround(center, Quaternion.FromAxisAngle(Vector3.Up, -(float) _translationAngle * 180 / (float) Math.PI), TransformSpace.World));
            _engMemberNodes.ForEach(x => x.RotateAround(center, Quaternion.FromAxisAngle(Vector3.Up, -(float)_translationAngle * 180 / (float)Math.PI), TransformSpace.World));
            // The offset is read after the rotation, so it uses the first engineering pick's
            // position at that moment.
            var movement = detailing1.Position - endPortalData1.Position;
            _actualConnections.ForEach(x =>
            {
                // Location is shifted together with the node, so both stay offset by the same
                // amount.
                x.Location += movement;
                x.Node.Position += movement;
            });
            _engMemberNodes.ForEach(x =>
            {
                x.Position += movement;
            });

            // The flag plus the handler hooked onto _preformTempTask hand the hiding of the
            // engineering building to a later update. Because += is used, each further click adds
            // another subscription.
            _disableEngBuilding = true;
            _preformTempTask += UpdateDisableBuilding;

            UpdateMessage?.Invoke("");

            // _mismatchedIndex is reset so later stepping through mismatches starts at the first
            // entry of the new list.
            MismatchedIntersections = CheckAlignment();
            _mismatchedIndex = 0;
            if (MismatchedIntersections.Count > 0)
                UpdateMessage?.Invoke($"{MismatchedIntersections.Count} are misaligned");
            else
            {
                UpdateMessage?.Invoke("All connections are aligned");
            }

            // Move Misaligned and Apply Connections stay disabled here, even when mismatches
            // exist.
            _revertBtn.IsDisabled = false;
            _zoomToSingleBtn.IsDisabled = false;
            _saveBtn.IsDisabled = false;
        }
    }
}
