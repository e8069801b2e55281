// Stands in for the TxCollector API server: the outside server the agent's "send service data"
// uploads PC, software, certificate, crypto-storage data and log archives to. It keeps every
// collection in a folder of its own (DataFolder/<diagnostic number>/), answers the diagnostic
// number, and answers errors with the error body of TxCollector.Common.Errors.
// Start: dotnet run --project stubs/TxCollectorApi -- --urls http://127.0.0.1:5077 --DataFolder /tmp/txcollector
using TxCollectorApi;

var app = TxCollectorApiServer.Build(args);
app.Run();
