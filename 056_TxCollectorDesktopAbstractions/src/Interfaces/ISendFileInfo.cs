/*
 * Describes one file for SendFile: its content stream, name, comment and subdirectory.
 */
using System;
using System.IO;

namespace TxCollector.Desktop.Abstractions.Interfaces
{
	public interface ISendFileInfo : IDisposable
	{
		Stream DataStream { get; }
		string FileName { get; }
		string Comment { get; }
		string SubDirName { get; }
	}
}
