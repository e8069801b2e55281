/*
 * List of field-value entries that forms one repeater; AddItem appends to the end.
 */
using System;
using System.Collections.Generic;

namespace BrisaLio.TPS.Cross {
    [Serializable]
    public class RepeaterData : List<IReceiptFieldValues> {
        public void AddItem(IReceiptFieldValues fieldValues) {
            base.Add(fieldValues);
        }
    }
}
