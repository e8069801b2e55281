/*
 * Holds one layaway payment row, its date and amount, in a name-keyed dictionary. The row can be
 * read through typed properties or by field name through IReceiptFieldValues. The constructor
 * writes each value once through the private setters, which call AddFieldValue. SummableAmount
 * exposes the amount so ReceiptData.TryGetRepeaterSum can total the rows of a repeater. Because
 * the class derives from RepeaterData, each row is also a list in its own right.
 */
using System;
using System.Collections.Generic;

namespace BrisaLio.TPS.Cross {
    public class LayawayPaymentHistoryData : RepeaterData, IReceiptFieldValues, ISummableRepeaterAmount {
        public const string LayawayPaymentHistoryName = "LayawayPaymentHistory";
        public const string LayawayPaymentDateName = "LayawayPaymentDate";
        public const string LayawayPaymentAmountName = "LayawayPaymentAmount";

        #region Member Variables
        Dictionary<String, Object> _fieldValues = new Dictionary<String, Object>();
        #endregion

        public LayawayPaymentHistoryData(DateTime date, Decimal amount) {
            Date = date;
            Amount = amount;
        }


        public Nullable<Decimal> SummableAmount {
            get { return Amount; }
        }


        #region Public Properties    
        public Nullable<DateTime> Date {
            get {
                Object value;
                if (TryGetValue(LayawayPaymentDateName, out value)) {
                    return (DateTime)value;
                }

                return null;
            }

            private set { AddFieldValue(LayawayPaymentDateName, value); }
        }

        public Nullable<Decimal> Amount {
            get {
                Object value;
                if (TryGetValue(LayawayPaymentAmountName, out value)) {
                    return (Nullable<Decimal>)value;
                }

                return null;
            }

            private set { AddFieldValue(LayawayPaymentAmountName, value); }
        }
        #endregion
        public Boolean ContainsValue(String valueName) {
            Object value;
            // True only when the name is present and its stored value is not null.
            return TryGetValue(valueName, out value) && value != null;
        }
        public Boolean TryGetValue(String valueName, out Object value) {
            return _fieldValues.TryGetValue(valueName, out value);
        }

        public void AddFieldValue(String valueName, Object value) {
            // Dictionary.Add stores each name once; storing the same name again throws
            // ArgumentException.
            _fieldValues.Add(valueName, value);
        }
    }
}
