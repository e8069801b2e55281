/*
 * Holds the string fields for one tag and the number of copies left; the parameterless constructor
 * starts at one copy.
 */
using System.Collections.Generic;
namespace BrisaLio.TPS.Cross {
    public class TagData {
        public TagData() : this(1) { }

        Dictionary<string, string> _fieldValues = new Dictionary<string, string>();

        public int Copies { get; private set; }

        public Dictionary<string, string> FieldValues { get { return _fieldValues; }}

        public TagData(int copies) {
            this.Copies = copies;
        }

        public bool DecrementCopies() {
            Copies -= 1;
            // Returns true once the copies reach zero. Example: with 2 copies, the first call
            // returns false and the second returns true.
            return Copies == 0;
        }

        public void AddFieldValue(string name, string value) {
            // Null or empty values are not stored; a duplicate name throws ArgumentException.
            if (value != null && value.Length > 0) {
                _fieldValues.Add(name, value);
            }
        }
    }
}
