/*
 * Changes the metadata of one connection in a project loaded through SolriVanProjectHandler, then
 * writes the project back through that handler. Each public Update method finds the connection by
 * ID, sets one part of its metadata and saves, turning any exception into UpdateResult.Error.
 * UpdateMetaData runs all five updates with _isBatchUpdate set, so they share the connection held
 * in _connection and skip their own saves, and then it saves once at the end. The fields carry
 * state from one call to the next, so the order of calls on an instance matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalTools.Models;
using Ellevex.Common.Models;


namespace UniversalTools.Utils
{
    public class MetaDataUpdater
    {
        private SolriVanProjectHandler _proj;
        /// <summary>
        /// The project object read at the last lookup, and the object that UpdateConnection saves.
        /// </summary>
        private dynamic _solriVanProj;
        /// <summary>
        /// The connection being edited. Outside a batch it is cleared after each save, so the next
        /// update looks it up again.
        /// </summary>
        private dynamic _connection;
        /// <summary>
        /// While this is true, the update methods reuse _connection and UpdateConnection does not
        /// save.
        /// </summary>
        private bool _isBatchUpdate;

        public MetaDataUpdater(string xmlFilePath, string schedualVersion, string baseFilePath)
        {
            _proj = new SolriVanProjectHandler(xmlFilePath, baseFilePath);
        }

        public UpdateResult UpdateMetaData(Shape newColumn, List<Shape> newSecondaries, bool updatedIsAppiled, string thirdPartyId,
            string connectionId, GridInformation gridInfo, int buildingIndex = 0)
        {
            var updateResult = new List<UpdateResult>();
            try
            {
                // Set before the lookup so the five updates below reuse this connection and do not
                // save one by one.
                _isBatchUpdate = true;
                _connection = GetConnection(connectionId, buildingIndex);
                updateResult.Add(UpdateColumn(newColumn, connectionId, buildingIndex));
                updateResult.Add(UpdateSecondaries(newSecondaries, connectionId, buildingIndex));
                updateResult.Add(UpdateIsApplied(updatedIsAppiled, connectionId, buildingIndex));
                updateResult.Add(UpdateThirdPartyId(thirdPartyId, connectionId, buildingIndex));
                updateResult.Add(UpdateGridInfo(gridInfo, connectionId, buildingIndex));
                _isBatchUpdate = false;
                // The flag is cleared first so that this call really saves and then resets
                // _connection.
                UpdateConnection();
            }

            catch
            {
                // The update methods never throw, so this only catches failures from the lookup or
                // the final save. Resetting the flag lets later single updates look up and save
                // normally.
                _isBatchUpdate = false;
                updateResult.Add(UpdateResult.Error);
            }

            // For example, the results Success, Error, Success, Success, Success give Error
            // overall, even though the other four changes were saved.
            if (!updateResult.All(x => x == UpdateResult.Success))
            {
                return UpdateResult.Error;
            }

            return UpdateResult.Success;

        }

        public UpdateResult UpdateColumn(Shape newColumn, string connectionId, int buildingIndex = 0) 
        {
            try
            {
                // Reuses the connection already found by a batch; a single update looks it up
                // again. When no connection matches, the member access below fails at run time and
                // the call returns Error.
                if (_connection == null || !_isBatchUpdate)
                {
                    _connection = GetConnection(connectionId, buildingIndex);
                }

                _connection.MetaData.ActualPrimary = newColumn;
                UpdateConnection();
                return UpdateResult.Success;
            }
            catch
            {
                return UpdateResult.Error;
            }
        }

        public UpdateResult UpdateSecondaries(List<Shape> newSecondaries, string connectionId, int buildingIndex = 0) 
        {
            try
            {
                if (_connection == null || !_isBatchUpdate)
                {
                    _connection = GetConnection(connectionId, buildingIndex);
                }

                // Secondaries are replaced in place by index and the list is never resized. With 3
                // stored and 2 given, this throws before any element changes and the call returns
                // Error.
                if (newSecondaries.Count != _connection.MetaData.ActualSecondaries.Count)
                {
                    throw new Exception("Cannot update the secondaires. The counts do not match.");
                }
                var count = 0;
                while (count < _connection.MetaData.ActualSecondaries.Count)
                {
                    _connection.MetaData.ActualSecondaries[count] = newSecondaries[count];
                    count++;
                }
                UpdateConnection();
                return UpdateResult.Success;
            }
            catch
            {
                return UpdateResult.Error;
            }
        }

        public UpdateResult UpdateIsApplied(bool updatedIsAppiled, string connectionId, int buildingIndex = 0) 
        {
            try
            {
                if (_connection == null || !_isBatchUpdate)
                {
                    _connection = GetConnection(connectionId, buildingIndex);
                }

                _connection.MetaData.IsApplied = updatedIsAppiled;
                UpdateConnection();
                return UpdateResult.Success;

            }
            catch
            {
                return UpdateResult.Error;
            }
        }

        public UpdateResult UpdateThirdPartyId(string thirdPartyId, string connectionId, int buildingIndex = 0) 
        {
            try
            {
                if (_connection == null || !_isBatchUpdate)
                {
                    _connection = GetConnection(connectionId, buildingIndex);
                }

                _connection.MetaData.ThirdPartyConnectionID = thirdPartyId;
                UpdateConnection();
                return UpdateResult.Success;

            }
            catch
            {
                return UpdateResult.Error;
            }
        }

        public UpdateResult UpdateGridInfo(GridInformation gridInfo, string connectionId, int buildingIndex = 0) 
        {
            try
            {
                if (_connection == null || !_isBatchUpdate)
                {
                    _connection = GetConnection(connectionId, buildingIndex);
                }

                // The four fields are set in this order, so a failure partway through leaves the
                // earlier ones changed on the in-memory object. A null gridInfo fails here and
                // returns Error.
                _connection.MetaData.ActualLocation.GridLine1 = gridInfo.GridLine1;
                _connection.MetaData.ActualLocation.GridLine2 = gridInfo.GridLine2;
                _connection.MetaData.ActualLocation.Elevation = gridInfo.Elevation;
                _connection.MetaData.ActualLocation.NumericLocation = gridInfo.Location;

                UpdateConnection();
                return UpdateResult.Success;

            }
            catch
            {
                return UpdateResult.Error;
            }
        }

        /// <summary>
        /// Writes the whole project, not just this connection, and only when no batch is running.
        /// </summary>
        private void UpdateConnection()
        {
            if (!_isBatchUpdate)
            {
                _proj.UpdateFile(_solriVanProj);
                // Cleared so that the next single update fetches the connection again from the
                // handler's current project.
                _connection = null;
            }
        }

        /// <summary>
        /// Searches from buildingIndex through every later building, not just that one, and returns
        /// the first connection whose ID matches, or null if none does. It also refreshes
        /// _solriVanProj, which is the object UpdateConnection saves.
        /// </summary>
        private dynamic GetConnection(string connectionId, int buildingIndex) 
        {
            dynamic connection = null;
            _solriVanProj = _proj.SolriVanProject;
            for (int k = buildingIndex; k < _solriVanProj.Buildings.Count; ++k)
            {
                var building = _solriVanProj.Buildings[k];
                for (int i = 0; i < building.Connections.Count; ++i)
                {
                    // Uses an exact equality test on the ID, and the first match wins.
                    if (building.Connections[i].MetaData.ConnectionID == connectionId)
                    {
                        connection = building.Connections[i];
                        break;
                    }
                }

                // The inner break exits only the loop over connections, so this check is what
                // stops the search across buildings.
                if (connection != null)
                {
                    break;
                }
            }
            return connection;
        }
    }
}
