/*
 * Pairs an output file name with a collected data stream; IsCollected is true exactly when Data is
 * set.
 */
using System.IO;

namespace TA.Services.Models.DataCollect
{
    internal class CollectedDataDescription
    {
        public bool IsCollected => Data != null;
        public string OutputFileFullName { get; set; }
        public Stream Data { get; set; }
    }
}
