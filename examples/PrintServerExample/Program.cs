// A short example of the print server library (006 with 004, 005 and 011). It loads the shipped
// Configuration/TPS.config (copied beside the program), whose tag printer (EPL) and receipt
// printer (ESC/POS) are on 127.0.0.1:9100, prints a price tag and a sale receipt there and writes
// each job's result: "printed", or the library's own error (e.g. when no printer is listening).
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer;

var timeout = TimeSpan.FromSeconds(30);
using var server = new PrintServer();
var initialized = new TaskCompletionSource<PrintServerResultEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
server.InitializeResult += (s, e) => initialized.TrySetResult(e);
PrintServerErrors errors = null;
server.Initialize(AppContext.BaseDirectory, ref errors);
var initialize = await initialized.Task.WaitAsync(timeout);
if (initialize.Result != PrintServerResult.Success)
{
    Console.WriteLine("Initialize: " + initialize.PrintServerErrors?.DisplayString);
    return 1;
}
Console.WriteLine($"Loaded {Path.Combine(AppContext.BaseDirectory, "Configuration", "TPS.config")}: tag printers {string.Join(", ", server.TagPrinterNames)}; receipt printers {string.Join(", ", server.ReceiptPrinterNames)}");

var tag = new TagPrintJob("Tag Printer", "Price Tag");
var tagData = new TagData(1);
tagData.AddFieldValue("Price", "$12.50");
tagData.AddFieldValue("SKU", "10042");
tag.AddTagData(tagData);
var receipt = new ReceiptPrintJob("Receipt Printer", "Sale", 1);
receipt.AddFieldValue("ItemName", "Blue scarf");
receipt.AddFieldValue("Price", 12.50m);

var results = new System.Collections.Concurrent.ConcurrentDictionary<int, TaskCompletionSource<PrintServerResultEventArgs>>();
TaskCompletionSource<PrintServerResultEventArgs> For(int id) => results.GetOrAdd(id, _ => new TaskCompletionSource<PrintServerResultEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously));
server.PrintTagResult += (s, e) => For(e.PrintJobID).TrySetResult(e);
server.PrintReceiptResult += (s, e) => For(e.PrintJobID).TrySetResult(e);

bool allPrinted = true;
foreach (var (name, queued, id, error) in new[]
{
    ("Tag \"Price Tag\"", server.PrintTag(tag, out int tagId, out string tagError), tagId, tagError),
    ("Receipt \"Sale\"", server.PrintReceipt(receipt, out int receiptId, out string receiptError), receiptId, receiptError),
})
{
    var result = queued ? await For(id).Task.WaitAsync(timeout) : null;
    bool printed = result?.Result == PrintServerResult.Success;
    allPrinted &= printed;
    Console.WriteLine($"{name}: " + (printed ? "printed" : queued ? result.PrintServerErrors?.DisplayString : error));
}
return allPrinted ? 0 : 2;
