using System;
using System.Linq;
using SQLite;

namespace Manager
{
    public static class Objects
    {
        public static string BaseDirectory => ApplicationData.BaseDirectory;
    }

    /// <summary>
    /// The store the handlers read and write through (HttpHandler.Objects): the objects of a
    /// business by its key, Guid.Empty being the application's own objects.
    /// </summary>
    public sealed class ObjectStore
    {
        public string BaseDirectory => ApplicationData.BaseDirectory;

        public Database Get(Guid fileId) => ApplicationData.Get(fileId);

        public void Put(Guid fileId, Model.Object o, string userName = null) => ApplicationData.Process(fileId, new[] { o }, null, userName);

        public void PutMany(Guid fileId, Model.Object[] objects, string userName = null) => ApplicationData.Process(fileId, objects, null, userName);

        public void Remove(Guid fileId, Guid key, string userName = null) => ApplicationData.Process(fileId, null, new[] { key }, userName);

        /// <summary>The billing customer of this server: the token of its licence (none during a trial never billed).</summary>
        public string CustomerToken => Get(Guid.Empty).OfType<Model.License>().SingleOrDefault(x => x.Key == Serialization.License)?.CustomerToken;

        public string GetBusinessName(Guid fileId) => Get(Guid.Empty).OfType<Model.Business>().SingleOrDefault(x => x.Key == fileId)?.Name;

        public SQLiteConnection SQLiteConnection(Guid fileId) => ApplicationData.Open(ApplicationData.FileName(fileId));

        public SQLiteConnection SQLiteConnectionForAuditTrail()
        {
            var connection = new SQLiteConnection(ApplicationData.FileName("audit"));
            connection.CreateTable<ApplicationData.Entry>();
            return connection;
        }
    }
}
