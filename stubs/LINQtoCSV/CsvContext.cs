// Stand-in for LINQtoCSV (CsvContext, CsvFileDescription, DataRowItem, IDataRow): the members the
// Manager server's import calls, reading rows of raw values through CsvHelper.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace LINQtoCSV
{
    public class CsvFileDescription
    {
        public char SeparatorChar { get; set; } = ',';
        public bool FirstLineHasColumnNames { get; set; } = true;
    }

    /// <summary>One value of a row, with the line it was read from (1-based).</summary>
    public class DataRowItem
    {
        public DataRowItem(string value, int lineNbr)
        {
            Value = value;
            LineNbr = lineNbr;
        }

        public string Value { get; }
        public int LineNbr { get; }
    }

    /// <summary>A row read as raw values.</summary>
    public interface IDataRow
    {
        int Count { get; }
        void Clear();
        void Add(DataRowItem item);
        DataRowItem this[int index] { get; set; }
    }

    public class CsvContext
    {
        /// <summary>The rows of the text, each as a T holding its values in order; the first line is left out when it names the columns.</summary>
        public IEnumerable<T> Read<T>(StreamReader stream, CsvFileDescription fileDescription) where T : class, IDataRow, new()
        {
            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = fileDescription.SeparatorChar.ToString(),
                HasHeaderRecord = fileDescription.FirstLineHasColumnNames,
                BadDataFound = null,
                MissingFieldFound = null,
            };
            var rows = new List<T>();
            using (var parser = new CsvParser(stream, configuration))
            {
                var first = true;
                while (parser.Read())
                {
                    if (first && fileDescription.FirstLineHasColumnNames)
                    {
                        first = false;
                        continue;
                    }
                    first = false;
                    var row = new T();
                    foreach (var value in parser.Record)
                        row.Add(new DataRowItem(value, parser.Row));
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
