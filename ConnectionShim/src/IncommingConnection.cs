/*
 * Pairs one primary shape wrapper with its secondaries; both start null.
 */
using System.Collections.Generic;

namespace ConnectionShim
{
	public class IncommingConnection
	{
		public ShapeWrapper Primary { get; set; }
		public List<ShapeWrapper> Secondaries { get; set; }

		public IncommingConnection()
		{
		}
	}
}
