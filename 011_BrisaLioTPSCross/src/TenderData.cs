/*
 * Holds one tender row (description, amount and signature) in a name-keyed dictionary. The row can
 * be read through typed properties or by name through IReceiptFieldValues. The constructor stores
 * all three values once through private setters that call AddFieldValue. A null description or
 * signature therefore becomes a present-but-null entry: TryGetValue finds it and the property
 * returns null, while ContainsValue reports false. SummableAmount returns the amount so
 * ReceiptData.TryGetRepeaterSum can total tender rows kept in a RepeaterData.
 */
using System;
using System.Collections.Generic;
namespace BrisaLio.TPS.Cross {
    public class TenderData : RepeaterData, IReceiptFieldValues, ISummableRepeaterAmount {
        public const string TenderName = "Tender";
        public const string TenderDescriptionName = "TenderDescription";
        public const string TenderAmountName = "TenderAmount";
        public const string TenderSignatureName = "TenderSignature";

        #region Member Variables
        Dictionary<String, Object> _fieldValues = new Dictionary<String, Object>();
        #endregion
        
        public TenderData(String description, Decimal amount, String signature) {
            Description = description;
            Amount = amount;
            Signature = signature;
        }

        public Nullable<Decimal> SummableAmount {
            get { return Amount; }
        }

        #region Public Properties 
        public String Description {
            get {
                Object value;
                if (TryGetValue(TenderDescriptionName, out value)) {
                    return (String)value;
                }

                return null;
            }

            private set { AddFieldValue(TenderDescriptionName, value); }
        }

        public String Signature {
            get {
                Object value;
                if (TryGetValue(TenderSignatureName, out value)) {
                    return (String)value;
                }

                return null;
            }

            private set { AddFieldValue(TenderSignatureName, value); }
        }

        public Nullable<Decimal> Amount {
            get {
                Object value;
                if (TryGetValue(TenderAmountName, out value)) {
                    return (Nullable<Decimal>)value;
                }

                return null;
            }

            private set { AddFieldValue(TenderAmountName, value); }
        }
        #endregion
        public Boolean ContainsValue(String valueName) {
            Object value;
            // True only when the name is present with a non-null value, so a null signature gives
            // false.
            return TryGetValue(valueName, out value) && value != null;
        }

        public Boolean TryGetValue(String valueName, out Object value) {
            return _fieldValues.TryGetValue(valueName, out value);
        }

        /// <summary>
        /// Dictionary.Add stores each name once; storing the same name again throws
        /// ArgumentException.
        /// </summary>
        public void AddFieldValue(String valueName, Object value) {
            _fieldValues.Add(valueName, value);
        }
    }
}
