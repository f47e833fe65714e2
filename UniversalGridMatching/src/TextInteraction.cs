/*
 * Exports one building's connections that are matched but not yet applied to a JSON file, then
 * ends the process. ApplyConnections scans the building's connections and builds a
 * ConnectionToApply for each one that qualifies. GetIDs turns that connection's actual secondary
 * shapes into an ordered list of third-party IDs. The list is written as output.json in the folder
 * given to the constructor, and the process then exits with code 0. No code runs after the write,
 * so the file is the only result this call leaves.
 */
using System;
using Microsoft.VisualBasic;
using System.Runtime.Remoting.Messaging;
using UniversalTools.Utils;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using Ellevex.Common.Models;
using UniversalTools.Models;
using System.Windows.Controls;
using UniversalTools.Models.GridMatching;
using Newtonsoft.Json;

namespace UniversalGridMatching
{
    public class TextInteraction : GridMatchingInteraction
    {
        private string _folderPath;

        public TextInteraction(string folderPath)
        {
            _folderPath = folderPath;
        }

        public void ApplyConnections(SolriVanProjectHandler projectHandler, int buildingIndex)
        {
            List<ConnectionToApply> connectionsToApply = new List<ConnectionToApply>();

            foreach (var connectionObject in projectHandler.SolriVanProject.Buildings[buildingIndex].Connections)
            {
                // Connections that are unmatched or already applied are skipped; if none qualify,
                // an empty JSON array is still written.
                if(connectionObject.MetaData.HasBeenMatched && !connectionObject.MetaData.IsApplied)
                {
                    ConnectionToApply connectionToApply = new ConnectionToApply();
                    connectionToApply.ConnectionID = connectionObject.MetaData.ConnectionID;
                    connectionToApply.ColumnID = connectionObject.MetaData.ActualPrimary.ThirdPartyMemberID;
                    connectionToApply.SecondaryIDs = GetIDs(connectionObject.MetaData.ActualSecondaries);
                    connectionToApply.BuildingIndex = buildingIndex;

                    connectionsToApply.Add(connectionToApply);
                }
            }

            // Any existing output.json in the folder is overwritten.
            File.WriteAllText(_folderPath + "\\output.json", JsonConvert.SerializeObject(connectionsToApply));

            System.Environment.Exit(0);
        }

        private List<string> GetIDs(List<Shape> members)
        {
            // The IDs are listed in the order GetSortedEllevexSecondaries returns, not the order
            // stored on the connection.
            List<Shape> sortedMembers = members.GetSortedEllevexSecondaries();
            List<string> thirdPartyIDs = new List<string>();
            foreach(Shape shape in sortedMembers)
            {
                thirdPartyIDs.Add(shape.ThirdPartyMemberID);
            }
            return thirdPartyIDs;
        }
    }
}
