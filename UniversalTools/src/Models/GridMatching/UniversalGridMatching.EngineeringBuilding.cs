/*
 * Draws the engineering portal building's beams and columns in red, then places the selected
 * building's connections in the scene. Each connection location is remapped from (X, Y, Z) to (X,
 * -Z, Y), scaled by _inchToMeter, rotated half a turn about Z and offset by
 * _extraBuildingTranslation. The results are stored as ActualConnection entries. Vertical disks
 * are drawn for them, and each disk node is linked back to its entry by ConnectionID.
 */
using RoundTripApiWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Ellevex;
using Ellevex.SPMath;
using SPMath = Ellevex.SPMath;
using Urho;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Urho.Application
    {
        private void CreateEnginerringBuilding(bool moveCamera = true)
        {
            _engMemberNodes = new List<Urho.Node>();
            _engMemberNodes = DrawMembers(_engPortalBuilding.Beams, _red, Urho.Color.Red);
            _engMemberNodes.AddRange(DrawMembers(_engPortalBuilding.Columns, _red, Urho.Color.Red));

            if (moveCamera)
            {
                // Indexing the first member requires at least one beam or column, or this throws.
                _cameraNode.Position = _engMemberNodes[0].Position;
            }


            _actualConnections = new List<ActualConnection>();

            var connentToDrawings = new List<SPMath.Vector3D>();

            foreach (var connection in _solriVanProj.Buildings[SelectedIndex].Connections)
            {
                // A rotation of π about Z negates X and Y, so location (10, 20, 30) becomes (-10k,
                // 30k, 20k) with k = _inchToMeter.
                connentToDrawings.Add(SPMath.Matrix4D.RotateZ(Math.PI) * new SPMath.Vector3D((float)connection.MetaData.Location.NumericLocation.X * _inchToMeter, (float)-connection.MetaData.Location.NumericLocation.Z * _inchToMeter, (float)connection.MetaData.Location.NumericLocation.Y * _inchToMeter));
            }

            #region get extremities

            // Min and Max throw when the building has no connections.
            var xMinConnect = connentToDrawings.Min(x => x.X);
            var xMaxConnect = connentToDrawings.Max(x => x.X);
            var zMinConnect = connentToDrawings.Min(x => x.Z);
            var zMaxConnect = connentToDrawings.Max(x => x.Z);
            var yMinConnect = connentToDrawings.Min(x => x.Y);
            var yMaxConnect = connentToDrawings.Max(x => x.Y);

            #endregion get extremities

            foreach (var connection in _solriVanProj.Buildings[SelectedIndex].Connections)
            {
                // This is the same transform as above, plus the building offset, so connections
                // line up with the translated model.
                var connectionVector = SPMath.Matrix4D.RotateZ(Math.PI) * new SPMath.Vector3D((float)connection.MetaData.Location.NumericLocation.X * _inchToMeter, (float)-connection.MetaData.Location.NumericLocation.Z * _inchToMeter, (float)connection.MetaData.Location.NumericLocation.Y * _inchToMeter) + new SPMath.Vector3D(_extraBuildingTranslation.X, _extraBuildingTranslation.Y, _extraBuildingTranslation.Z);

                _actualConnections.Add(new ActualConnection { Location = new Vector3((float)connectionVector.X, (float)connectionVector.Y, (float)connectionVector.Z), ConnectionID = connection.MetaData.ConnectionID, GridLine1 = connection.MetaData.Location.GridLine1, GridLine2 = connection.MetaData.Location.GridLine2, Elevation = connection.MetaData.Location.Elevation });
            }

            // Copying the connection metadata onto each Intersection lets the disk nodes be
            // matched back by ConnectionID.
            var intersections = _actualConnections.Select(x => new Intersection(x.Location) { ConnectionID = x.ConnectionID, GridLine1 = x.GridLine1, GridLine2 = x.GridLine2, Elevation = x.Elevation }).ToList();

            DrawDisks(DiskType.Verticle, intersections).ForEach(x =>
            {
                var i = x.GetComponent<Intersection>();

                // If ConnectionIDs repeat, only the first matching entry receives each node.
                _actualConnections.FirstOrDefault(y => y.ConnectionID == i.ConnectionID).Node = x;
            });
        }
    }
}
