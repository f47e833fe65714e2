/*
 * Writes the user's grid matches back into the schedule project: each matched column and its beams
 * are paired with the building's connection metadata, beams are assigned to secondary slots by the
 * angle of their direction against the connection orientation, and connections that cannot be
 * fully assigned are dropped and their IDs cleared. The updated project is then saved and the
 * apply button enabled.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Ellevex.Common.Models;
using Ellevex.SPMath;
using Newtonsoft.Json;
using NaturalSort.Extension;
using Ellevex.SPMath.Extensions;
using Newtonsoft.Json.Linq;

namespace UniversalTools.Models.GridMatching
{
    public partial class UniversalGridMatching : Urho.Application
    {

        /// <summary>
        /// Index-based loop with i-- after removals, so removing the current entry does not skip
        /// the one that slides into its place.
        /// </summary>
        private void Save(Urho.Gui.ReleasedEventArgs args)
        {
            var sp = _schedualHandler.SolriVanProject;

            for (int i = 0; i < _actualConnections.Count; i++)
            {
                var actCon = _actualConnections[i];
                // Entries without a column or beams are skipped but stay in the list.
                if (actCon.Column == null) continue;

                if (actCon.Beams == null || actCon.Beams.Count == 0) continue ;



                // Declared dynamic, so the MetaData members below are resolved at runtime.
                dynamic metaTarget = null;

                foreach (var connection in sp.Buildings[SelectedIndex].Connections)
                {
                    if (connection.MetaData.ConnectionID == actCon.ConnectionID)
                    {
                        metaTarget = connection;
                        break;
                    }
                }

                if (metaTarget != null)
                {
                    // The column is recorded as the primary before any beam check, which is why
                    // the failure branch below must clear it again.
                    metaTarget.MetaData.ActualPrimary.ThirdPartyMemberID = actCon.Column.ID;

                    Vector2D xz = new Vector2D(actCon.Column.StartPoint.X, actCon.Column.StartPoint.Z);

                    // Rotates by the negative translation angle about Y, bringing the stored
                    // orientation into the same frame as the matched members.
                    Matrix4D tRot = Matrix4D.RotateY(-_translationAngle);

                    // Swizzles the stored orientation (X, Y, Z) into (X, Z, -Y) before rotating
                    // it.
                    Vector3D columnOrientation = new Vector3D(metaTarget.MetaData.ConnectionOrientation.X, metaTarget.MetaData.ConnectionOrientation.Z, -metaTarget.MetaData.ConnectionOrientation.Y);

                    Vector3D rotTarget = tRot * columnOrientation;

                    if (rotTarget != null)
                    {
                        foreach (var actBeam in actCon.Beams)
                        {
                            Member beam = actBeam.Member;

                            Vector2D xz1 = new Vector2D(beam.StartPoint.X, beam.StartPoint.Z);

                            Vector2D xz2 = new Vector2D(beam.EndPoint.X, beam.EndPoint.Z);

                            Vector3D order;

                            // Distances are taken in the XZ plane from the column start to each
                            // beam end.
                            var dist1 = (xz - xz1).Length;
                            var dist2 = (xz - xz2).Length;

                            // Points the direction away from the column: with the column at XZ
                            // (0,0), a beam from (0.1,0) to (5,0) has dist1 0.1 < 5, so the
                            // direction is start-to-end.
                            order = dist1 < dist2 ? (beam.EndPoint - beam.StartPoint).Normalize() : (beam.StartPoint - beam.EndPoint).Normalize();

                            

                            var result = rotTarget.AngleBetweenVectors(order).RadToDegree();
                            // A beam within 15 degrees of the orientation fills every End
                            // secondary; a beam between 165 and 195 degrees fills every Start
                            // secondary; other beams are ignored, and a later beam overwrites an
                            // earlier one.
                            if (result <= 15 && result >= -15)
                            {
                                foreach (var item in metaTarget.MetaData.ActualSecondaries)
                                {
                                    if (item.Order == Order.End)
                                    {
                                        item.ThirdPartyMemberID = beam.ID;
                                    }
                                }
                            }
                            else if (result <= 195 && result >= 165)
                            {
                                foreach (var item in metaTarget.MetaData.ActualSecondaries)
                                {
                                    if (item.Order == Order.Start)
                                    {
                                        item.ThirdPartyMemberID = beam.ID;
                                    }
                                }
                            }
                        }
                    }

                    var assignedIds = new List<string>();
                    foreach (var item in metaTarget.MetaData.ActualSecondaries)
                    {
                        if (!string.IsNullOrEmpty(item.ThirdPartyMemberID))
                        {
                            assignedIds.Add(item.ThirdPartyMemberID);
                        }
                    }
                    // Requires the count of non-empty secondary IDs to equal the expected number;
                    // otherwise the whole match is undone.
                    if (assignedIds.Count!=metaTarget.MetaData.NumberOfSecondaries)
                    {
                        // Removal plus i-- keeps the loop on the next entry.
                        _actualConnections.Remove(actCon);
                        i--;
                        metaTarget.MetaData.ActualPrimary.ThirdPartyMemberID = null;
                        foreach (var item in metaTarget.MetaData.ActualSecondaries)
                        {
                            item.ThirdPartyMemberID = null;
                        }


                    }
                    else
                    {
                        metaTarget.MetaData.HasBeenMatched = true;
                    }
                }
                else
                {
                    // Connections with no matching metadata are dropped from the list without
                    // touching any IDs.
                    _actualConnections.Remove(actCon);
                    i--;
                }
                
            }
            // Persists the project only after every connection has been processed.
            _schedualHandler.UpdateFile(sp);

            _applyConnectionsBtn.IsDisabled = false;
        }

    }
}
