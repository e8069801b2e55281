/*
 * Renders a financial-style report as an HTML page, or as a plain-text export inside a read-only
 * textarea, from a ViewModel that each subclass builds in GetViewModel. Get asks for the model and
 * redirects away when it is null. It then flattens the top-level columns into leaf Columns and
 * writes the rows in model order: each GroupRow becomes a heading, its member rows and an optional
 * subtotal, and each plain Row is written directly. Cells are matched to leaf columns by position,
 * so every Row that has cells needs one cell per leaf column, in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HttpFramework;
using ManagerServer.Extensions;
using ManagerServer;
using Manager;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
  public abstract partial class Report : HtmlResource
  {
    /// <summary>
    /// Filled in by a subclass; Get reads it once per request and does not change it.
    /// </summary>
    public sealed class ViewModel
    {
      public string Title;
      public string Subtitle;
      public string Subtitle2;
      /// <summary>
      /// When false, a non-emphasized row whose cells are all null or zero is hidden, and so is a
      /// whole group whose cells are all null or zero.
      /// </summary>
      public bool ShowZeroes;
      /// <summary>
      /// Passed to Column.GetText, which then rounds to integers and shows zero as "-".
      /// </summary>
      public bool WholeNumbers;
      /// <summary>
      /// Written centered below the table, with newlines turned into line breaks.
      /// </summary>
      public string Footer;
      /// <summary>
      /// Top-level columns, which may be groups; their flattened order fixes the cell index of each
      /// leaf column.
      /// </summary>
      public List<BaseColumn> Columns = new List<BaseColumn>();
      public List<BaseRow> Rows = new List<BaseRow>();
    }
        
    /// <summary>
    /// GetColumns expands a column into the leaf Columns that actually hold cells.
    /// </summary>
    public abstract class BaseColumn
    {
      public string Name;

      public abstract Column[] GetColumns();
    }

    /// <summary>
    /// In the HTML header its Name spans as many cells as it has leaf columns, and any group column
    /// switches leaf headers to centered.
    /// </summary>
    public sealed class GroupColumn : BaseColumn
    {
      public override Column[] GetColumns()
      {
        // Returns a new array, so callers cannot change the group's list through it.
        return Columns.ToArray();
      }
      public List<Column> Columns = new List<Column>();
    }
    
		/// <summary>
		/// Chooses the formatting in GetText; the export uses plain currency text for all three
		/// currency styles.
		/// </summary>
		public enum NumberStyle
		{
      Currency,
      Quantity,
      Percentage,
      DebitCredit,
      CurrencyParentheses
		}

    public enum TextAlign
    {
      Center,
      Left,
      Right
    }

    public sealed class Column : BaseColumn
    {
      /// <summary>
      /// When any column sets this, a grand total row is added, and only columns with this set get
      /// a total value in it.
      /// </summary>
      public bool Total;
      /// <summary>
      /// The cell is still drawn in group total rows, but its text is left out.
      /// </summary>
      public bool HideGroupTotal;
      public bool IsBold;
      /// <summary>
      /// When false, a cell whose stored value is exactly zero shows "-" instead of formatted text,
      /// unless the row is emphasized.
      /// </summary>
      public bool ShowZero;
      public NumberStyle NumberStyle;
      /// <summary>
      /// Used instead of summing, but only for Percentage columns in the grand total row.
      /// </summary>
      public decimal? CustomPercentageTotal;
      
      /// <summary>
      /// Formats one value for the HTML table. Null gives "-". With wholeNumbers the value is
      /// rounded half away from zero, e.g. 2.5 gives 3 and -0.4 gives 0, and a rounded zero shows
      /// "-". Without it, currency styles use baseCurrency. Percentages are not scaled; the
      /// culture's percent symbol is added after the number.
      /// </summary>
      public string GetText(decimal? value, Guid? baseCurrency, bool wholeNumbers)
      {
        string text = null;

        if (!value.HasValue)
        {
          text = "-";
        }
        else
        {
          if (wholeNumbers)
          {
            // Casting a decimal outside the long range throws an OverflowException.
            long rounded = (long) Math.Round(value.Value, 0, MidpointRounding.AwayFromZero);
            
            if (rounded == 0)
            {
              text = "-";
            }
            else
            {
              // The whole-number branch does not use baseCurrency, so currency styles here come
              // out as plain numbers.
              switch (this.NumberStyle)
              {
                case NumberStyle.Currency:
                  text = rounded.ToLocalString();
                  break;
                case NumberStyle.CurrencyParentheses:
                  text = rounded.ToNumberStringWithParentheses();
                  break;
                case NumberStyle.DebitCredit:
                  text = rounded.ToNumberStringAsDrCr();
                  break;
                case NumberStyle.Percentage:
                  text = rounded.ToLocalString() + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol;
                  break;
                case NumberStyle.Quantity:
                  text = rounded.ToLocalString();
                  break;
              }
            }
          }
          else
          {
            // Unlike the whole-number branch, an exact zero is passed to the formatter here
            // instead of being replaced by "-".
            switch (this.NumberStyle)
            {
              case NumberStyle.Currency:
                text = value.Value.ToCurrencyString(baseCurrency);
                break;
              case NumberStyle.CurrencyParentheses:
                text = value.Value.ToCurrencyStringWithParentheses(baseCurrency);
                break;
              case NumberStyle.DebitCredit:
                text = value.Value.ToCurrencyStringAsDrCr(baseCurrency);
                break;
              case NumberStyle.Percentage:
                text = value.Value.ToNumberString() + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol;
                break;
              case NumberStyle.Quantity:
                text = value.Value.ToNumberString();
                break;
            }
          }
        }
        
        return text;
      }

      public override Column[] GetColumns()
      {
        return new Column[] { this };
      }
    }
        
    /// <summary>
    /// GetRows expands a row into its leaf Rows; the grand totals use this to reach every row that
    /// holds cells.
    /// </summary>
    public abstract class BaseRow
    {
      public string Name;

      public abstract Row[] GetRows();
    }
    
    public sealed class GroupRow : BaseRow
    {
      /// <summary>
      /// Adds "Less: " before the heading and negates the values of member rows and of the subtotal
      /// in the HTML view.
      /// </summary>
      public bool IsLess;
      /// <summary>
      /// Adds a subtotal row after the members; TotalLabel replaces the default "Total" text when
      /// it is not blank.
      /// </summary>
      public bool Total;
      public string TotalLabel;
      
      public override Row[] GetRows()
      {
        return Rows.ToArray();
      }

      public List<Row> Rows = new List<Row>();
    }
    
    public sealed class Row : BaseRow
    {
      /// <summary>
      /// An emphasized row is never hidden by the zero filter, has a bold name and top and bottom
      /// borders, and gets a blank spacer row before it.
      /// </summary>
      public bool Emphasis;

      public override Row[] GetRows()
      {
        return new Row[] { this };
      }

      /// <summary>
      /// Indexed by leaf column position; a row with no cells is skipped in the export.
      /// </summary>
      public List<Cell> Cells = new List<Cell>();
    }

    public sealed class Cell
    {
      /// <summary>
      /// When set, the cell text is wrapped in a link to this handler's URL.
      /// </summary>
      public HttpHandler HttpHandler;
      public decimal? Value;
    }

    /// <summary>
    /// Null or false renders the HTML report; true renders the export textarea instead.
    /// </summary>
    public bool? Export = null;

    public abstract string Name { get; }
    
    public abstract ViewModel GetViewModel();

    /// <summary>
    /// Redirect target when GetViewModel returns null; when null, the business Start page is used.
    /// </summary>
    public virtual HttpHandler ParentHandler
    {
      get {
        return null;
      }
    }

    /// <summary>
    /// When not null, an Edit button linking to it is shown next to the report name.
    /// </summary>
    public virtual HttpHandler EditHandler
    {
      get {
        return null;
      }
    }

    /// <summary>
    /// Builds the model once. It then writes either the export branch and returns, or the full HTML
    /// report followed by an export link.
    /// </summary>
    public override void Get()
		{
      ViewModel model = GetViewModel();
			
      // A null model means there is nothing to show, so the request is redirected and nothing is
      // rendered.
      if (model == null)
      {
        if (ParentHandler != null)
        {
          this.Response.Redirect(this.ParentHandler.ToUrl());
        }
        else
        {
          this.Response.Redirect(new ManagerServer.HttpHandlers.Businesses.Business.Start { FileID = this.FileID.Value }.ToUrl());
        }

        return;
      }

      // Example: columns [A, G{B, C}] flatten to [A, B, C], so a row needs three cells, with B at
      // index 1.
      Column[] columns = model.Columns.SelectMany(x => x.GetColumns()).ToArray();
      // Looked up once and shared by every cell, subtotal and grand total.
      Guid? baseCurrency = Manager.Query.BaseCurrency.GetBaseCurrency(Objects, FileID.Value);
			
      using (new Template(this, Name))
      {
        if (Export.HasValue && Export.Value)
        {
          using (this.Div(null, "panel panel-default", "margin-bottom: 5px"))
          {
            using (this.Div(null, "panel-heading"))
            {
              using (this.Table(null, null, "border-collapse: separate; width: 100%"))
              using (this.Tr())
              using (this.Td(null, null, "padding-right: 10px; white-space: nowrap; width: 1px; height: 32px"))
              using (this.Span(null, "header"))
                Write(Name);
            }
            
            using (this.Div(null, "well", "padding: 0px"))
            {
              using (Textarea2("export", "form-control input-sm", "width: 100%; height: 400px; border: none; cursor: default", IsReadOnly: true))
              {
                // The leading "Group" column appears only when at least one row is a group; plain
                // rows then get an empty group value.
                bool groupColumn = model.Rows.Any(x => x is GroupRow);
                List<string> values = new List<string>();
                
                if (groupColumn)
                  values.Add("Group");
                
                // The first header cell is the report name, above the row-name column. The header
                // lists the names of top-level columns.
                values.Add(Name);
                
                for (int i = 0; i < model.Columns.Count; i++)
                  values.Add(model.Columns[i].Name);

                WriteValues(values.ToArray());
                
                // Reassigns the captured values list for each row. A row with no cells writes no
                // line at all.
                Action<string, Row> doRow = (group, row) =>
                {
                  if (row.Cells.Count == 0)
                    return;
                    
                  values = new List<string>();
                  
                  if (groupColumn)
                    values.Add(group ?? string.Empty);

                  values.Add(row.Name ?? string.Empty);
                  
                  for (int i = 0; i < columns.Length; i++)
                  {
                    Column column = columns[i];
                    Cell cell = row.Cells[i];
                    string text = null;
                    
                    // The export always uses full precision. WholeNumbers, ShowZero and the IsLess
                    // negation do not apply here.
                    switch (column.NumberStyle)
                    {
                      case NumberStyle.Currency:
                        text = cell.Value.ToCurrencyString(baseCurrency);
                        break;
                      case NumberStyle.CurrencyParentheses:
                        text = cell.Value.ToCurrencyString(baseCurrency);
                        break;
                      case NumberStyle.DebitCredit:
                        text = cell.Value.ToCurrencyString(baseCurrency);
                        break;
                      case NumberStyle.Percentage:
                        text = cell.Value.ToNumberString() + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.PercentSymbol;
                        break;
                      case NumberStyle.Quantity:
                        text = cell.Value.ToNumberString();
                        break;
                    }
                    
                    // Only the first character is checked. The null check also covers a style that
                    // matched no case.
                    if (!string.IsNullOrWhiteSpace(text) && text.Length > 0 && text[0] == '−')
                      text = string.Concat("-", text.Substring(1)); // minus sign needs to be a normal dash
                      
                    values.Add(text);
                  }

                  WriteValues(values.ToArray());
                };

                // Group members are written with their group's name; headings and subtotals are
                // not exported.
                foreach (BaseRow baseRow in model.Rows)
                {
                  if (baseRow is GroupRow)
                  {
                    foreach (Row row in baseRow.GetRows())
                      doRow.Invoke(baseRow.Name, row);
                  }
                  
                  if (baseRow is Row)
                    doRow.Invoke(null, (Row) baseRow);
                }
              }
              
              // Selects the whole textarea on focus. The one-time mouseup handler returns false so
              // that the click which gave focus does not clear the selection.
              using (this.Script())
                Write("var textBox = document.getElementById(\"export\"); textBox.onfocus = function() { textBox.select(); textBox.onmouseup = function() { textBox.onmouseup = null; return false; }; };");
            }
          }

          // Leaves the Template block without writing the HTML report.
          return;
        }

        // Borders default to zero width, so lines appear only where a cell style sets a border
        // width.
        using (this.Style())
        {
          Write("#printable-content table { width: 100%; border-collapse: separate }");
          Write("#printable-content td, #printable-content th { padding: 0px; vertical-align: top; font-weight: normal }");
          Write("#printable-content * { border-width: 0px; border-color: #000; border-style: solid }");
        }
        
        using (this.Div(null, "panel panel-default"))
        {
          using (this.Div(null, "panel-heading"))
          {
            using (this.Span(null, "header"))
              Write(Name);

            Write("&nbsp;&nbsp;");
            
            if (EditHandler != null)
            {
              using (this.A(this.EditHandler.ToUrl(), null, "btn btn-sm btn-default", "font-weight: bold"))
                Write(ManagerServer.Globalization.Strings.Edit);

              Write("&nbsp;");
            }
            
            // The print and email buttons use the model title when there is one, otherwise the
            // report name.
            this.WritePrintEmailButtons(model.Title ?? Name);
          }

          using (this.Div(null, "panel-body well"))
          using (this.Div("printable-content", "panel", "font-size: 12px; float: left; min-width: 800px"))
          {
            using (this.Table(null, null, "padding: 30px"))
            {
              using (this.THead())
              {
                // Title rows span all leaf columns plus the row-name column.
                using (Tr())
                using (this.Th(null, null, "font-weight: bold; font-size: 16px; text-align: center; padding-bottom: 10px", ColSpan: columns.Length + 1))
                  this.Write(BusinessName.GetBusinessName(this));

                using (Tr())
                using (this.Th(null, null, "font-weight: bold; font-size: 24px; text-align: center; padding-bottom: 10px", ColSpan: columns.Length + 1))
                  this.Write(!string.IsNullOrWhiteSpace(model.Title) ? model.Title : Name);

                if (!string.IsNullOrWhiteSpace(model.Subtitle))
                  using (Tr())
                  using (this.Th(null, null, "font-weight: bold; font-size: 16px; text-align: center; padding-bottom: 10px", ColSpan: columns.Length + 1))
                    this.Write(model.Subtitle);

                if (!string.IsNullOrWhiteSpace(model.Subtitle2))
                  using (Tr())
                  using (this.Th(null, null, "font-weight: bold; font-size: 16px; text-align: center; padding-bottom: 10px", ColSpan: columns.Length + 1))
                    this.Write(model.Subtitle2);

                // Leaf headers are right-aligned over the numbers unless a group header row is
                // present, in which case they are centered under it.
                bool rightAlign = true;
                
                if (model.Columns.Any(x => x is GroupColumn))
                {
                  rightAlign = false;

                  using (Tr())
                  {
                    // Empty cell above the row-name column.
                    using (this.Th()) { }
                    
                    foreach (BaseColumn baseColumn in model.Columns)
                    {
                      int count = baseColumn.GetColumns().Length;
                      
                      // Example: for [A, G{B, C}] this row has a blank cell, A spanning 1 and G
                      // spanning 2; the next row has a blank cell, A, B and C.
                      using (this.Th(null, null, "font-weight: bold; width: 80px; text-align: center; padding: 0px; padding-left: 5px", ColSpan: count))
                        using (Table(null, null, "width: 100%"))
                          using (Tr())
                            using (this.Th(null, null, "border-bottom-width: 1px; text-align: center; font-weight: bold"))
                              Write(baseColumn.Name);
                    }
                  }
                }
                
                using (Tr())
                {
                  using (this.Th(null, null, "border-bottom-width: 1px"))
                  {
                  }
                  
                  foreach (Column column in columns)
                  {
                    using (this.Th(null, null, "border-bottom-width: 1px; font-weight: bold; width: 80px; padding: 3px; vertical-align: bottom; text-align: " + (rightAlign ? "right" : "center")))
                      Write(column.Name);
                  }
                }
                
                // Blank spacer between the header and the body.
                using (Tr())
                using (this.Th(null, null, null, ColSpan: columns.Length + 1))
                  Write("&nbsp;");
              }

              using (this.TBody())
              {
                // Prevents a spacer before the first group that is drawn; plain rows do not clear
                // it.
                bool first = true;
                // Shared by every doRow call, so spacing after an emphasized row depends on the
                // row written before it.
                bool rowWithEmphasisBefore = false;
                
                // root false indents the name 20px for group members; multiplyByMinusOne negates
                // displayed values for IsLess groups.
                Action<Row, bool, bool> doRow = (row, root, multiplyByMinusOne) =>
                {
                  int multiplier = -1;
                  
                  // Example: with ShowZeroes false, a row with cells null, 0 and 0 is skipped and
                  // nothing is written for it.
                  if (!row.Emphasis && !model.ShowZeroes)
                  {
                    if (row.Cells.All(x => !x.Value.HasValue || x.Value.Value == 0))
                      return;
                  }
                  
                  // Each emphasized row gets a blank row before it. The first non-emphasized row
                  // after it also gets one, closing the gap.
                  if (row.Emphasis)
                  {
                    using (this.Tr())
                    using (this.Td(null, null, null, null, columns.Length + 1))
                      this.Write("&nbsp;");
                    rowWithEmphasisBefore = true;
                  }
                  else if (rowWithEmphasisBefore)
                  {
                    using (this.Tr())
                    using (this.Td(null, null, null, null, columns.Length + 1))
                      this.Write("&nbsp;");
                    rowWithEmphasisBefore = false;
                  }
                  
                  string emphasisStyle = null;
                  
                  if (row.Emphasis)
                    emphasisStyle = "; border-top-width: 1px; border-bottom-width: 1px";
                  
                  using (Tr())
                  {
                    using (this.Td(null, null, "padding: 3px" + (!root ? "; padding-left: 20px" : null) + emphasisStyle))
                    {
                      if (row.Emphasis)
                        using (this.Span(null, null, "font-weight: bold"))
                          Write(row.Name);
                      else
                        Write(row.Name);
                    }
                    
                    for (int i = 0; i < columns.Length; i++)
                    {
                      Column column = columns[i];
                      // Positional match; the row's cell list must line up with the flattened
                      // columns.
                      Cell cell = row.Cells[i];
                      string tdStyle = "padding: 3px; text-align: right; white-space: nowrap" + emphasisStyle;
                      
                      if (column.IsBold)
                        tdStyle += "; font-weight: bold";
                      
                      using (Td(null, null, tdStyle))
                      {
                        // A null value leaves the cell empty, not "-", even though GetText would
                        // return "-".
                        if (cell.Value.HasValue)
                        {
                          decimal? value = cell.Value;

                          if (multiplyByMinusOne)
                            value *= multiplier;
                          
                          string text = column.GetText(value, baseCurrency, model.WholeNumbers);
                          
                          // Tests the stored value, not the negated one. Negation cannot change
                          // zero, so the result is the same.
                          if (column.ShowZero || (cell.Value != 0 || row.Emphasis))
                          {
                            if (cell.HttpHandler == null)
                            {
                              Write(text);
                            }
                            else
                            {
                              using (this.A(cell.HttpHandler.ToUrl(), null, "internal"))
                                Write(text);
                            }
                          }
                          else
                          {
                            if (cell.HttpHandler == null)
                            {
                              Write("-");
                            }
                            else
                            {
                              using (this.A(cell.HttpHandler.ToUrl(), null, "internal"))
                                Write("-");
                            }
                          }
                        }
                      }
                    }
                  }
                };

                foreach (BaseRow baseRow in model.Rows)
                {
                  if (baseRow is GroupRow)
                  {
                    GroupRow group = (GroupRow) baseRow;
                    
                    // A group with no rows draws nothing, not even its heading.
                    if (group.Rows.Count > 0)
                    {
                      if (!model.ShowZeroes)
                      {
                        // The skipped group also leaves first unchanged, so no spacer is added for
                        // it.
                        if (group.Rows.SelectMany(x => x.Cells).All(x => !x.Value.HasValue || x.Value.Value == 0))
                          continue;
                      }
                  
                      // A spacer comes before every drawn group except the first.
                      if (!first)
                        using (Tr())
                        using (Td(null, null, null, null, columns.Length + 1))
                          Write("&nbsp;");
                    
                      first = false;
                    
                      using (Tr())
                      using (Td(null, null, "padding: 3px; font-weight: bold", null, columns.Length + 1))
                      {
                        string name = group.Name;
                        
                        if (group.IsLess)
                          name = "Less: " + name;
                        
                        Write(name);
                      }
                    
                      foreach (Row row in group.Rows)
                      {
                        // Reset before each member, so inside a group no spacer follows an
                        // emphasized row.
                        rowWithEmphasisBefore = false;
                        doRow.Invoke(row, false, group.IsLess);
                      }
                    
                      if (group.Total)
                      {
                        using (Tr())
                        {
                          using (Td(null, null, "font-weight: bold; padding: 3px"))
                          {
                            if (string.IsNullOrWhiteSpace(group.TotalLabel))
                              Write(string.Format(ManagerServer.Globalization.Strings.Total_XXX, group.Name));
                            else
                              Write(group.TotalLabel);
                          }
                        
                          for (int i = 0; i < columns.Length; i++)
                          {
                            Column column = columns[i];
                            // Rows without cells are left out and null values count as zero.
                            // Example: member values 100, null and 50 give 150, or -150 when
                            // IsLess is set.
                            decimal total = group.Rows.Where(x => x.Cells.Count > 0).Sum(x => x.Cells[i].Value == null ? 0 : x.Cells[i].Value.Value);
                            
                            if (group.IsLess)
                              total = total * -1;
                            
                            using (Td(null, null, "border-top-width: 1px; border-bottom-width: 1px; padding: 3px; text-align: right" + (column.IsBold? "; font-weight: bold" : null)))
                            {
                              string text = column.GetText(total, baseCurrency, model.WholeNumbers);
                              
                              // With HideGroupTotal the bordered cell is still written, but it
                              // stays empty.
                              if (!column.HideGroupTotal)
                                Write(text);
                            }
                          }
                        }
                      }
                    }
                  }

                  // A plain row is written at root level, with no indent and no negation.
                  if (baseRow is Row)
                  {
                    Row row = (Row) baseRow;
                    doRow.Invoke(row, true, false);
                  }
                }
                
                // Blank spacer before the grand total row, drawn even when no column has a total.
                using (Tr())
                using (Td(null, null, null, null, columns.Length + 1))
                  Write("&nbsp;");

                if (columns.Any(x => x.Total))
                {
                  using (Tr())
                  {
                    using (Td(null, null, "border-top-width: 1px; border-bottom-width: 1px"))
                    {
                    }
                    
                    for (int i = 0; i < columns.Length; i++)
                    {
                      Column column = columns[i];
                      
                      using (Td(null, null, "border-top-width: 1px; padding: 3px; border-bottom-width: 1px; white-space: nowrap; text-align: right" + (column.IsBold? "; font-weight: bold" : null)))
                      {
                        if (column.Total)
                        {
                          // A custom percentage replaces the sum. Summing percentages across rows
                          // would not give the column's percentage.
                          if (column.CustomPercentageTotal.HasValue && column.NumberStyle == NumberStyle.Percentage)
                          {
                            string text = column.GetText(column.CustomPercentageTotal, baseCurrency, model.WholeNumbers);
                            
                            Write(text);
                          }
                          else
                          {
                            // Sums the stored values of every leaf row, both plain rows and group
                            // members. The negation shown for IsLess groups is not applied here.
                            decimal total = model.Rows.SelectMany(x => x.GetRows()).Where(x => x.Cells.Count > 0).Sum(x => x.Cells[i].Value == null ? 0 : x.Cells[i].Value.Value);
                            string text = column.GetText(total, baseCurrency, model.WholeNumbers);
                            
                            Write(text);
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
            
            if (!string.IsNullOrWhiteSpace(model.Footer))
            {
              using (this.Table(null, null, "width: 100%"))
              using (this.Tr())
              using (this.Td(null, null, "text-align: center; padding-top: 20px"))
                Write(HtmlSanitizer.ReplaceNewLineWithBrTag(model.Footer));
            }
          }
        }
        
        // Export is true only while the export link is built and is restored to null afterwards.
        // The link comes from the handler in its export state, and the handler is left as it was.
        Export = true;

        using (this.Div(null, null, "text-align: right; margin-top: -15px"))
        using (this.A(this.ToUrl(), null, "btn btn-default btn-xs", "color: #999; text-shadow: 1px 1px 0px #fff"))
          Write(ManagerServer.Globalization.Strings.Export);

        Export = null;
      }
		}
	}
}
