/*
 * Marks connections in a dynamically typed project as applied or not, based on the findings that a
 * subclass's scan produces. The project's connections are changed in place on a thread-pool task,
 * and the same project object is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UniversalTools.Models
{
    public abstract class ModelConnectionScanner
    {
        /// <summary>
        /// Implementations produce the findings; each finding's ConnectionID is compared against
        /// the connection IDs in the project.
        /// </summary>
        public abstract Task<List<ScanFinding>> ScanForConnections();

        /// <summary>
        /// Because project is dynamic, a missing Buildings, Connections or MetaData member fails
        /// only at run time inside Task.Run, and the exception surfaces at the await.
        /// </summary>
        public async Task<dynamic> UpdateSolriVanProject(List<ScanFinding> findings, dynamic project)
        {
            await Task.Run(() =>
            {
                List<dynamic> allConnections = new List<dynamic>();
                foreach (var building in project.Buildings)
                {
                    allConnections.AddRange(building.Connections);
                }

                // Duplicate IDs in findings are stored once.
                List<string> checkedSteelConnectionIDs = new List<string>();
                foreach (var finding in findings)
                {
                    var proConn = allConnections.FirstOrDefault(x => x.MetaData.ConnectionID == finding.ConnectionID);
                    if (proConn != null)
                    {
                        if (Math.Abs((proConn.MetaData.Location.NumericLocation - finding.Location.NumericLocation).Length) >= 24)
                        {
                        }
                    }
                    if (!checkedSteelConnectionIDs.Contains(finding.ConnectionID))
                    {
                        checkedSteelConnectionIDs.Add(finding.ConnectionID);
                    }
                }
                foreach (var building in project.Buildings)
                {
                    foreach (var connection in building.Connections)
                    {
                        if (!checkedSteelConnectionIDs.Contains(connection.MetaData.ConnectionID))
                        {
                            // For example, a connection with IsApplied true whose ID is absent
                            // from the findings ends with HasUserUpdates true and IsApplied false.
                            if (connection.MetaData.IsApplied)
                            {
                                connection.MetaData.HasUserUpdates = true;
                            }
                            connection.MetaData.IsApplied = false;
                        }
                        else
                        {
                            connection.MetaData.IsApplied = true;
                        }
                    }
                }
            });
            return project;
        }
    }
}
