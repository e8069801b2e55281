using System.Collections.Generic;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// What a transaction view shows (its title, recipient, fields, lines and totals), filled by
    /// the view's UpdateViewData and written by the view as one sheet.
    /// </summary>
    public sealed class ViewData
    {
        public sealed class Recipient
        {
            public string name;
            public string address;
        }

        public sealed class Field
        {
            public string label;
            public string text;
        }

        public sealed class CustomField
        {
            public string label;
            public string text;
        }

        public sealed class Column
        {
            public string label;
            public bool nowrap;
            public string align;
        }

        public sealed class Cell
        {
            public string text;
            public bool number;
        }

        public sealed class Row
        {
            public List<Cell> cells = new List<Cell>();
        }

        public sealed class Total
        {
            public string label;
            public string text;
            public bool number;
            public bool emphasis;
        }

        public sealed class Table
        {
            public List<Column> columns = new List<Column>();
            public List<Row> rows = new List<Row>();
            public List<Total> totals = new List<Total>();
        }

        public string title;
        public string reference;
        public string description;
        public Recipient recipient = new Recipient();
        public List<Field> fields = new List<Field>();
        public List<CustomField> custom_fields = new List<CustomField>();
        public Table table = new Table();
        /// <summary>The footer texts written at the bottom of the sheet.</summary>
        public List<string> footers = new List<string>();
    }
}
