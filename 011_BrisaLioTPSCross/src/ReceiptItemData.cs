/*
 * Holds one receipt line item (number, description, amount and optional note) in a name-keyed
 * dictionary. The item can be read through typed properties or by name through
 * IReceiptFieldValues. The constructor writes each field once through private setters that call
 * AddFieldValue. A null number or description is stored as a null entry, while a null or empty
 * note is not stored at all. SummableAmount exposes the amount so ReceiptData.TryGetRepeaterSum
 * can total items held in a RepeaterData.
 */
using System;
using System.Collections.Generic;

namespace BrisaLio.TPS.Cross {
    public class ReceiptItemData : RepeaterData, IReceiptFieldValues, ISummableRepeaterAmount {
        public const string ItemNumberName = "ItemNumber";
        public const string ItemDescriptionName = "ItemDescription";
        public const string ItemAmountName = "ItemAmount";
        public const string ItemNoteName = "ItemNote";

        #region Member Variables
        Dictionary<String, Object> _fieldValues = new Dictionary<String, Object>();
        #endregion

        public ReceiptItemData(String itemNumber, String description, Decimal amount, String note) {
            ItemNumber = itemNumber;
            Description = description;
            Amount = amount;
            Note = note;
        }

 
        public Nullable<Decimal> SummableAmount {
            get { return Amount; }
        }


        #region Public Properties    
        public String ItemNumber {
            get {
                Object value;
                if (TryGetValue(ItemNumberName, out value)) {
                    return (String)value;
                }

                return null;
            }

            private set { AddFieldValue(ItemNumberName, value); }
        }

        public String Description {
            get {
                Object value;
                if (TryGetValue(ItemDescriptionName, out value)) {
                    return (String)value;
                }

                return null;
            }

            private set { AddFieldValue(ItemDescriptionName, value); }
        }


        public Nullable<Decimal> Amount {
            get {
                Object value;
                if (TryGetValue(ItemAmountName, out value)) {
                    return (Nullable<Decimal>)value;
                }

                return null;
            }

            private set { AddFieldValue(ItemAmountName, value); }
        }

        public String Note {
            get {
                Object value;
                if (TryGetValue(ItemNoteName, out value)) {
                    return (String)value;
                }

                return null;
            }

            // Example: a note of "" leaves ItemNoteName absent, so Note returns null and
            // TryGetValue returns false. A null description is present, so TryGetValue returns
            // true while ContainsValue returns false.
            private set { if(String.IsNullOrEmpty(value) == false) { AddFieldValue(ItemNoteName, value); } }
        }
        #endregion
     
        public Boolean ContainsValue(String valueName) {
            Object value;
            return TryGetValue(valueName, out value) && value != null;
        }
        public Boolean TryGetValue(String valueName, out Object value) {
            return _fieldValues.TryGetValue(valueName, out value);
        }

        public void AddFieldValue(String valueName, Object value) {
            // Dictionary.Add stores each name once; adding the same name a second time throws
            // ArgumentException.
            _fieldValues.Add(valueName, value);
        }
    }
}
