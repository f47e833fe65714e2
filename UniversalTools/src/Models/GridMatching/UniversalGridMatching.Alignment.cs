/*
 * Snaps each actual connection onto a nearby possible connection and helps the user fix the ones
 * that do not snap. CheckAlignment does the matching and returns the unmatched connections, which
 * MoveMisaligned stores in MismatchedIntersections. ZoomToSingle then steps the camera through
 * that list. MoveMisaligned shifts every listed connection by an offset the user picks and runs
 * the check again. RevertClick removes the connection and member nodes and calls
 * CreateEnginerringBuilding(true).
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Urho;
using Urho.Gui;
using NaturalSort.Extension;
using System.Windows.Forms;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Urho.Application
    {
        /// <summary>
        /// Returns the connections with no candidate in range. Those connections are left
        /// unchanged, so any GridMatchFound set by an earlier run stays as it was.
        /// </summary>
        private List<ActualConnection> CheckAlignment()
        {
            // Go through each detailing intersection
            var mismatched = new List<ActualConnection>();
            foreach (var connection in _actualConnections)
            {
                // Find engineering possible intersections within 24" of structural intersection
                var nearIntersections =  _possibleConnections
                        .Where(x => (connection.Node.Position - x.Location).Length <= _maxSearchDistanceForDisk)
                        .ToList();

                // Normally this should be 1...
                if (nearIntersections.Count == 1)
                {
                    // A match moves the scene node onto the candidate and copies its column and
                    // beams. Each beam gets a fresh ActualConnectionBeam with HasBeenUsed false.
                    connection.Node.Position = nearIntersections[0].Location;
                    connection.GridMatchFound = true;
                    connection.Column = nearIntersections[0].Column;
                    connection.Beams = nearIntersections[0].Beams.Select(x => new ActualConnectionBeam {Member = x, HasBeenUsed = false}).ToList();
                    continue;
                }

                // Only connections with no candidate inside the search radius are reported back as
                // mismatched.
                if (nearIntersections.Count == 0)
                {
                    mismatched.Add(connection);
                    continue;
                }

                GMPossibleConnection closest = null;
                // The starting value is larger than any candidate distance, so the first candidate
                // always becomes closest.
                double closestDist = int.MaxValue;
                foreach (var candidate in nearIntersections)
                {
                    // The radius filter measured from Node.Position, but this tie-break measures
                    // from connection.Location.
                    var dist = (candidate.Location - connection.Location).Length;
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closest = candidate;
                    }
                }
                connection.Node.Position = closest.Location;
                connection.GridMatchFound = true;
                connection.Column = closest.Column;
                connection.Beams = closest.Beams.Select(x => new ActualConnectionBeam { Member = x, HasBeenUsed = false }).ToList();
            }

            return mismatched;
        }

        private void RevertClick(ReleasedEventArgs args)
        {
            foreach (var actualConnection in _actualConnections)
            {
                // Both node sets are removed before the rebuild so the new build does not stack on
                // top of the old nodes.
                actualConnection.Node.Remove();
            }

            foreach (var node in _engMemberNodes)
            {
                node.Remove();
            }

            CreateEnginerringBuilding(true);
        }

        private void ZoomToSingle(ReleasedEventArgs args)
        {
            // The post-increment zooms to the current entry and advances the index, and the modulo
            // wraps it so repeated clicks cycle through the list, also after a shift shortened it.
            if (MismatchedIntersections.Count == 0)
                return;
            var tempIndex = _mismatchedIndex++ % MismatchedIntersections.Count;
            // The camera sits one unit along negative Z from the node and looks at it with world
            // up.
            _cameraNode.Position = MismatchedIntersections[tempIndex].Node.Position - new Vector3(0,0,1);
            _cameraNode.LookAt(MismatchedIntersections[tempIndex].Node.Position, Vector3.Up, TransformSpace.World);
            _mismatchedIndex = _mismatchedIndex % MismatchedIntersections.Count;
        }

        private async void MoveMisaligned(ReleasedEventArgs args)
        {
            // The two picks are awaited in order. Both picked models turn gold until the shift is
            // done, then get their original materials back.
            UpdateMessage?.Invoke("Please pick a XML intersections");
            args.Element.SetColor(Color.White);
            var temp1 = await GetNodeFromScene();
            var model = temp1.GetComponent<StaticModel>();
            var origMat = model.GetMaterial();
            model.SetMaterial(_gold);
            UpdateMessage?.Invoke("Please pick a detailing intersections");
            var temp2 = await GetNodeFromScene();
            var model2 = temp2.GetComponent<StaticModel>();
            var origMat2 = model2.GetMaterial();
            model2.SetMaterial(_gold);

            // The offset is the second pick minus the first. For example, picks at (0,0,0) then
            // (2,0,1) move every mismatched connection by (2,0,1).
            var offset = temp2.Position - temp1.Position;
            foreach (var connection in MismatchedIntersections)
            {
                connection.Node.Position += offset;
                // Location is shifted together with Node.Position because CheckAlignment uses
                // both.
                connection.Location += offset;
            }
            model.SetMaterial(origMat);
            model2.SetMaterial(origMat2);

            // The recheck replaces the list, so ZoomToSingle afterwards cycles only through the
            // connections that are still unmatched.
            MismatchedIntersections = CheckAlignment();

            if (MismatchedIntersections.Count > 0)
            {
                UpdateMessage?.Invoke($"{MismatchedIntersections.Count} are misaligned");
            }
            else
            {
                UpdateMessage?.Invoke("All connections are aligned");
            }
        }
    }
}
