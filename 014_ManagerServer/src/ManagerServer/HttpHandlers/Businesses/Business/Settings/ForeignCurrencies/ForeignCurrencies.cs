/*
 * Lists a business file's foreign currencies as table rows. Each row opens ForeignCurrencyForm for
 * that currency's Key, and the title button opens the same form with no Key for a new currency.
 * The title button, each row form and the batch operations all receive the table's FileID, so they
 * act on the same file.
 */
using System.Collections.Generic;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ForeignCurrencies {
   [NamespaceEntry]
   internal sealed class ForeignCurrencies : Table {

      protected override string GetTitle() {
         return Strings.ForeignCurrencies;
      }

      protected override TitleButton[] GetPrimaryButtons() {
         return new TitleButton[] {
            new TitleButton {
               Name = Strings.New_Foreign_Currency,
               HttpHandler = new ForeignCurrencyForm {
                  FileID = FileID
               }
            }
         };
      }

      protected override BatchOperations GetBatchOperations() {
         // Like the buttons and row edits, the FileID is set here.
         return new ForeignCurrencyBatchOperations {
            FileID = FileID
         };
      }

      /// <summary>
      /// The four column keys must line up one-to-one, in order, with the four cells built for each
      /// row in GetRows.
      /// </summary>
      protected override Column[] GetColumns() {
         return new List<Column>() {
            new Column("code") { Name = Strings.Code, Type = typeof(int), IsOptional = true },
            new Column("name") { Name = Strings.Name },
            new Column("symbol") { Name = Strings.Symbol, IsOptional = true, Type = typeof(string) },
            new Column("decimalPlaces") { Name = Strings.DecimalPlaces, IsOptional = true, Type = typeof(int) }
         }.ToArray();
      }

      protected override System.Collections.Generic.IEnumerable<Row> GetRows() {
         // Sorting by Code and then by Name puts currencies that share a code in alphabetical
         // order.
         ForeignCurrency[] foreignCurrencies = ApplicationData.Get(FileID).OfType<ForeignCurrency>().OrderBy(x => x.Code).ThenBy(x => x.Name).ToArray();
         Row[] rows = new Row[foreignCurrencies.Length];
         for(int i = 0; i < rows.Length; i++) {
            rows[i] = new Row();
            rows[i].Edit = new ForeignCurrencyForm() {
               FileID = FileID,
               Key = foreignCurrencies[i].Key
            };
            rows[i].Inactive = foreignCurrencies[i].Inactive;
            // Cells follow the GetColumns order. A currency with DecimalPlaces unset shows 2,
            // while an explicit 0 stays 0.
            rows[i].Cells = new List<Cell> {
               new Cell { Value = foreignCurrencies[i].Code },
               new Cell { Value = foreignCurrencies[i].Name },
               new Cell { Value = foreignCurrencies[i].Symbol },
               new Cell { Value = foreignCurrencies[i].DecimalPlaces ?? 2 }
            }.ToArray();
         }
         return rows;
      }
   }
}
