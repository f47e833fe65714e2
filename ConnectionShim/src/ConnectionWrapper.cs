/*
 * Groups one connection with its angle info items and updated primary and secondary shapes; the
 * constructor starts both lists empty.
 */
using System.Collections.Generic;

namespace ConnectionShim
{
	public class ConnectionWrapper
	{
		public Ellevex.OutputDataModel.Connection Connection { get; set; }
		public List<SDS2AngleInfoDataItem> AngleInfos { get; set; }
		/// <summary>
		/// The constructor leaves this null until a caller assigns it.
		/// </summary>
		public Ellevex.Common.Models.Shape UpdatedPrimary { get; set; }
		public List<Ellevex.Common.Models.Shape> UpdatedSecondaries { get; set; }

		public ConnectionWrapper()
		{
			AngleInfos = new List<SDS2AngleInfoDataItem>();
			UpdatedSecondaries = new List<Ellevex.Common.Models.Shape>();
		}
	}
}
