/*
 * Mutable default ISendFileInfo; disposing it disposes the data stream it holds.
 */
using System.IO;
using TxCollector.Desktop.Abstractions.Interfaces;

namespace TxCollector.Desktop.Abstractions.Models.Default
{
	public class SendFileInfo : ISendFileInfo
	{
		#region ISendFileInfo implementation

		public Stream DataStream { get; set; }

		public string FileName { get; set; }

		public string Comment { get; set; }

		public string SubDirName { get; set; }

		public void Dispose()
		{
			// The null-conditional call lets an instance with no stream be disposed without
			// throwing.
			DataStream?.Dispose();
		}

		#endregion
	}
}
