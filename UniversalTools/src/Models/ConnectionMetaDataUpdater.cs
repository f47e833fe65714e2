/*
 * Writes per-connection metadata values into a project held by a handler that is built from an XML
 * file location and a base URI. Each Update method takes a dictionary keyed by connection ID and
 * sets one metadata field on the connections whose ID matches. The handler's shared project is
 * walked building by building, connection by connection. StartTransAction and CommitChanges
 * forward to the handler's transaction calls, so updates can be placed between them.
 */
using System.Collections.Generic;
using RoundTripApiWrapper;

namespace UniversalTools.Models
{
    public class ConnectionMetaDataUpdater
    {
        /// <summary>
        /// Kept alongside the handler, but not read again in this class.
        /// </summary>
        string _xmlFileLocation;
        public SolriVanProjectHandler ProjectHandler { get; set; }
        /// <summary>
        /// The handler receives the XML location first and the base URI second, which is the
        /// reverse of this constructor's parameter order.
        /// </summary>
        public ConnectionMetaDataUpdater(string assembyName,string baseUri,string xmlFileLocation)
        {
            ProjectHandler = new SolriVanProjectHandler(xmlFileLocation,baseUri);

            _xmlFileLocation = xmlFileLocation;
        }

        /// <summary>
        /// Forwards directly to the handler; this class keeps no transaction state of its own.
        /// </summary>
        public void StartTransAction()
        {
            ProjectHandler.StartTransAction();
        }



        /// <summary>
        /// For each entry, every building is searched. The break leaves only the connection loop,
        /// so within one building only the first matching connection is set, but matches in later
        /// buildings are set too. For example, with {"A": list} and two buildings each holding a
        /// connection "A", both connections receive the same list reference. Keys with no match
        /// change nothing, an empty dictionary changes nothing, and the cost is entries times the
        /// total number of connections.
        /// </summary>
        public void UpdateActualSecondaries(Dictionary<string,List<Ellevex.Common.Models.Shape>> values)
        {
            
            foreach (var item in values)
            {
                for (int i = 0; i < ProjectHandler.SolriVanProject.Buildings.Count; i++)
                {
                    for (int j = 0; j < ProjectHandler.SolriVanProject.Buildings[i].Connections.Count; j++)
                    {
                        var p = ProjectHandler.SolriVanProject.Buildings[i].Connections[j];

                        if (p.MetaData.ConnectionID == item.Key)
                        {
                            p.MetaData.ActualSecondaries = item.Value;

                            // Exits the connection loop of the current building only, and the scan
                            // moves on to the next building.
                            break;
                             
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Uses the same scan and matching rules as UpdateActualSecondaries but sets ActualPrimary
        /// to the Shape for the key.
        /// </summary>
        public void UpdateActualPrimary(Dictionary<string, Ellevex.Common.Models.Shape> values)
        {

            foreach (var item in values)
            {
                for (int i = 0; i < ProjectHandler.SolriVanProject.Buildings.Count; i++)
                {
                    for (int j = 0; j < ProjectHandler.SolriVanProject.Buildings[i].Connections.Count; j++)
                    {
                        var p = ProjectHandler.SolriVanProject.Buildings[i].Connections[j];

                        if (p.MetaData.ConnectionID == item.Key)
                        {
                            p.MetaData.ActualPrimary = item.Value;

                            break;

                        }
                    }
                }
            }

         
        }


        /// <summary>
        /// Uses the same scan and matching rules, setting ActualLocation.
        /// </summary>
        public void UpdateActualLocation(Dictionary<string, Ellevex.Common.Models.Location> values)
        {
            foreach (var item in values)
            {
                for (int i = 0; i < ProjectHandler.SolriVanProject.Buildings.Count; i++)
                {
                    for (int j = 0; j < ProjectHandler.SolriVanProject.Buildings[i].Connections.Count; j++)
                    {
                        var p = ProjectHandler.SolriVanProject.Buildings[i].Connections[j];

                        if (p.MetaData.ConnectionID == item.Key)
                        {
                            p.MetaData.ActualLocation = item.Value;

                            break;

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Uses the same scan and matching rules, setting the HasUserUpdates flag.
        /// </summary>
        public void UpdateHasUserUpdates(Dictionary<string, bool> values)
        {
            foreach (var item in values)
            {
                for (int i = 0; i < ProjectHandler.SolriVanProject.Buildings.Count; i++)
                {
                    for (int j = 0; j < ProjectHandler.SolriVanProject.Buildings[i].Connections.Count; j++)
                    {
                        var p = ProjectHandler.SolriVanProject.Buildings[i].Connections[j];

                        if (p.MetaData.ConnectionID == item.Key)
                        {
                            p.MetaData.HasUserUpdates = item.Value;

                            break;

                        }
                    }
                }
            }

        }


        /// <summary>
        /// Uses the same scan and matching rules, setting the IsApplied flag.
        /// </summary>
        public void UpdateIsApplied(Dictionary<string, bool> values)
        {
            foreach (var item in values)
            {
                for (int i = 0; i < ProjectHandler.SolriVanProject.Buildings.Count; i++)
                {
                    for (int j = 0; j < ProjectHandler.SolriVanProject.Buildings[i].Connections.Count; j++)
                    {
                        var p = ProjectHandler.SolriVanProject.Buildings[i].Connections[j];

                        if (p.MetaData.ConnectionID == item.Key)
                        {
                            p.MetaData.IsApplied = item.Value;

                            break;

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Uses the same scan and matching rules, storing the dictionary value as
        /// ThirdPartyConnectionID. The key is still matched against ConnectionID.
        /// </summary>
        public void UpdateThirdPartyIds(Dictionary<string, string> values)
        {
            foreach (var item in values)
            {
                for (int i = 0; i < ProjectHandler.SolriVanProject.Buildings.Count; i++)
                {
                    for (int j = 0; j < ProjectHandler.SolriVanProject.Buildings[i].Connections.Count; j++)
                    {
                        var p = ProjectHandler.SolriVanProject.Buildings[i].Connections[j];

                        if (p.MetaData.ConnectionID == item.Key)
                        {
                            p.MetaData.ThirdPartyConnectionID = item.Value;

                            break;

                        }
                    }
                }
            }

        }


        /// <summary>
        /// Forwards to the handler's CommitTransAction, which closes the transaction opened by
        /// StartTransAction.
        /// </summary>
        public void CommitChanges()
        {
            ProjectHandler.CommitTransAction();

        }


    }
}
