/*
 * Holds the edits recorded in a session, connections to apply and ids to delete, in the form
 * written to the output file.
 */
using UniversalTools.Models.IndivdualConnection;
using System.Collections.Generic;

namespace IndividualConnection.Models
{
    public class ActionsTaken
    {
        public List<string> ConnectionIdsToDelete { get; set; }
        public List<Connection> ConnectionsToApply { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can add to them without null checks.
        /// </summary>
        public ActionsTaken()
        {
            this.ConnectionsToApply = new List<Connection>();
            this.ConnectionIdsToDelete = new List<string>();
        }

    }
}
