/*
 * Holds one sales tax row, its description and amount, in a name-keyed dictionary. The row can be
 * read through typed properties or by field name through IReceiptFieldValues. The constructor
 * stores both values once through private setters. A null description is stored as a null entry,
 * so TryGetValue finds it while ContainsValue reports false. SummableAmount returns the amount,
 * which lets ReceiptData.TryGetRepeaterSum total the sales tax rows of a repeater.
 */
using System;
using System.Collections.Generic;

namespace BrisaLio.TPS.Cross {
    public class SalesTaxData : RepeaterData, IReceiptFieldValues, ISummableRepeaterAmount {
        /// <summary>
        /// Same string as ReceiptData.SalesTaxName.
        /// </summary>
        public const string SalesTaxName = "SalesTax";
        public const string SalesTaxDescriptionName = "SalesTaxDescription";
        public const string SalesTaxAmountName = "SalesTaxAmount";

        #region Member Variables
        Dictionary<String, Object> _fieldValues = new Dictionary<String, Object>();
        #endregion

        public SalesTaxData(String description, Decimal amount) {
            Description = description;
            Amount = amount;
        }

        public Nullable<Decimal> SummableAmount {
            get { return Amount; }
        }

        #region Public Properties    
        public String Description {
            get {
                Object value;
                if (TryGetValue(SalesTaxDescriptionName, out value)) {
                    return (String)value;
                }

                return null;
            }

            private set { AddFieldValue(SalesTaxDescriptionName, value); }
        }


        public Nullable<Decimal> Amount {
            get {
                Object value;
                if (TryGetValue(SalesTaxAmountName, out value)) {
                    return (Nullable<Decimal>)value;
                }

                return null;
            }

            private set { AddFieldValue(SalesTaxAmountName, value); }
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
            // Dictionary.Add stores each name once; a second value under the same name throws
            // ArgumentException.
            _fieldValues.Add(valueName, value);
        }
    }
}
