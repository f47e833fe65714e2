/*
 * Abstract bridge that applies a connection and returns an id, and deletes a connection by id;
 * retrieving members and zooming throw NotSupportedException unless a subclass overrides them.
 */
using System;

namespace UniversalTools.Models.IndivdualConnection
{
    public abstract class GoBetween
    {
        public abstract string ApplyConnection(Connection connection);
        public abstract void DeleteConnection(string connectionId);
        public virtual PossibleConnection RetrieveMembers()
        {
            throw new NotSupportedException();
        }

        public virtual void Zoom(UsedConnection connection)
        {
            throw new NotSupportedException();
        }
    }
}
