/*
 * Queue of tags handed out oldest first, each one repeated until its copies run out.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrisaLio.TPS.Cross {
    public class TagDataSet {
        private List<TagData> _tagDataSet = new List<TagData>();
        public int Count {
            get { return _tagDataSet.Count; }
        }

        public List<TagData> GetTagData(int countRequested) {
            List<TagData> tagDataList = new List<TagData>();

            //retrieve the oldest tag and return so that it's the first required tag
            for (int index = 0; _tagDataSet.Count > 0 && index < countRequested; index++) {
                // Example: with A holding 2 copies and B holding 1, a request for 4 returns A, A,
                // B and then stops because the set is empty.
                TagData tagData = _tagDataSet.Take(1).ToList().First();
                if (_tagDataSet[0].DecrementCopies()) {
                    _tagDataSet.RemoveAt(0);
                }
                tagDataList.Add(tagData);
            }

            return tagDataList;
        }

        public void AddTagData(TagData tagData) {
            _tagDataSet.Add(tagData);
        }
    }
}
