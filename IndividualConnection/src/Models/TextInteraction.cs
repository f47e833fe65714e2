/*
 * Records connection edits in memory rather than applying them, and exchanges data through files
 * in one folder. Shapes are read from data.json, and the recorded actions are written as JSON to
 * data.out. Only ExportFile writes the file.
 */
using UniversalTools.Models.IndivdualConnection;
using UniversalTools.Utils;
using System.IO;
using Newtonsoft.Json;

namespace IndividualConnection.Models
{
    public class TextInteraction : GoBetween
    {
        private string _filePath;
        private ActionsTaken _actions;

        public TextInteraction(string filePath)
        {
            this._filePath = filePath;
            this._actions = new ActionsTaken();
        }


        /// <summary>
        /// Only queues the connection and applies nothing, so the result is always null.
        /// </summary>
        public override string ApplyConnection(Connection connection)
        {
            this._actions.ConnectionsToApply.Add(connection);
            return null;
        }

        public override void DeleteConnection(string connectionId)
        {
            this._actions.ConnectionIdsToDelete.Add(connectionId);
        }

        public void ExportFile()
        {
            // Serializes both lists even when they are empty, and replaces any earlier data.out.
            File.WriteAllText(_filePath + "\\data.out", JsonConvert.SerializeObject(this._actions));
        }

        public override PossibleConnection RetrieveMembers()
        {
            // Rereads data.json on every call instead of keeping a cached copy, and the
            // secondaries are passed through UtilMethods.GetSortedSecondaries.
            var data = JsonConvert.DeserializeObject<IncommingData>(File.ReadAllText(this._filePath + "\\data.json"));
            return new PossibleConnection()
            {
                Primary = data.Primary,
                Secondaries = UtilMethods.GetSortedSecondaries(data.Secondaries)
            };
        }

        
    }
}
