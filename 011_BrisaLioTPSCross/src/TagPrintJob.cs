/*
 * Print job for a named tag layout. It queues TagData in a TagDataSet and hands the tags back in
 * order through GetTagData. The protected constructors build ping or status jobs with no tag name.
 */
using System.Linq;
using System.Collections.Generic;

namespace BrisaLio.TPS.Cross {
    public class TagPrintJob : PrintJob {
        #region Properties
        TagDataSet _dataSet = new TagDataSet();

        public string TagName { get; private set; }

        /// <summary>
        /// Counts the entries still queued, so it falls as copies are handed out.
        /// </summary>
        public bool HasTagData {
            get {
                return _dataSet.Count > 0;
            }
        }
        #endregion

        #region Construction
        protected TagPrintJob() { }
        public TagPrintJob(string printerName, string tagName) : base(printerName, false, false, UsbDeviceConnectionEventType.Unknown) {
            this.TagName = tagName;
        }
        protected TagPrintJob(string printerName, bool internalPing, UsbDeviceConnectionEventType eventType) : base(printerName, true, internalPing, eventType) {
            this.TagName = null;
        }

        protected TagPrintJob(bool status) : base(null, false, false, UsbDeviceConnectionEventType.Unknown, status) {
            this.TagName = null;
        }
        #endregion

        public List<TagData> GetTagData(int countRequested) {
            return _dataSet.GetTagData(countRequested);
        }

        /// <summary>
        /// When nothing is queued, First is called on an empty list and throws
        /// InvalidOperationException, so check HasTagData first.
        /// </summary>
        public TagData GetTagData() {
            return GetTagData(1).First();
        }

        public void AddEmptyTagData() {
            _dataSet.AddTagData(new TagData());
        }

        /// <summary>
        /// Incremented only by AddTagData; AddEmptyTagData and handing out tags leave it unchanged.
        /// </summary>
        int tagCount;
        public void AddTagData(TagData tagData) {
            _dataSet.AddTagData(tagData);
            tagCount++;
        }

        public int TagCount { get { return tagCount; }}
    }
}
