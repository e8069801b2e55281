using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SQLite;

namespace Manager
{
    /// <summary>
    /// The data folder: one SQLite file per business (named by its key), and the application's own
    /// file (Guid.Empty) holding users, businesses and preferences. Every object is a row of the
    /// Objects table holding its type and its JSON; each write is a Commit with its Changes.
    /// </summary>
    public static class ApplicationData
    {
        static string baseDirectory;
        static readonly object sync = new object();

        /// <summary>The data folder: set by the host from its settings, by default under the user's local data.</summary>
        public static string BaseDirectory
        {
            get
            {
                if (baseDirectory == null)
                    baseDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Manager");
                Directory.CreateDirectory(baseDirectory);
                return baseDirectory;
            }
            set { baseDirectory = value; }
        }

        public sealed class ObjectRow
        {
            [PrimaryKey]
            public Guid Key { get; set; }
            public string Type { get; set; }
            public string Content { get; set; }
        }

        [Table("Changes")]
        public sealed class Change
        {
            [PrimaryKey, AutoIncrement]
            public long Id { get; set; }
            public Guid Commit { get; set; }
            public Guid Key { get; set; }
            public string Type { get; set; }
            public string Content { get; set; }
            public string User { get; set; }
            public DateTime? Timestamp { get; set; }
        }

        public sealed class Commit
        {
            [PrimaryKey]
            public Guid Key { get; set; }
            public string User { get; set; }
            public DateTime Timestamp { get; set; }
            public string Description { get; set; }
        }

        public sealed class Blob
        {
            [PrimaryKey]
            public Guid Key { get; set; }
            public byte[] Content { get; set; }
        }

        public enum EventAction
        {
            Created,
            Modified,
            Deleted,
            CreatedWithValue,
            ModifiedWithValue,
        }

        public sealed class Entry
        {
            [PrimaryKey]
            public Guid Key { get; set; }
            public EventAction Action { get; set; }
            public Guid User { get; set; }
            public DateTime Timestamp { get; set; }
            public Guid Object { get; set; }
            public Guid ObjectType { get; set; }
            public Guid Business { get; set; }
            public string Message { get; set; }
        }

        static readonly JsonSerializerSettings json = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        internal static string FileName(string name) => Path.Combine(BaseDirectory, name + ".manager");

        internal static string FileName(Guid fileId) => FileName(fileId == Guid.Empty ? "application" : fileId.ToString("N"));

        /// <summary>Opens (and creates when new) the SQLite file of a business by its file name.</summary>
        public static SQLiteConnection SQLiteConnection(string name) => Open(FileName(name));

        internal static SQLiteConnection Open(string path)
        {
            var connection = new SQLiteConnection(path);
            connection.CreateTable<ObjectRow>();
            connection.CreateTable<Change>();
            connection.CreateTable<Commit>();
            connection.CreateTable<Blob>();
            return connection;
        }

        public static bool Exists(string name) => !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(FileName(name));

        public static bool Exists(Guid fileId) => File.Exists(FileName(fileId));

        public static Database Get(Guid fileId) => Read(FileName(fileId));

        public static Database Get(Guid? fileId) => Get(fileId ?? Guid.Empty);

        public static Database Get(string name) => Read(FileName(name));

        public static Database Get(byte[] fileId) => Get(Encoding.UTF8.GetString(fileId));

        static Database Read(string path)
        {
            lock (sync)
            {
                if (!File.Exists(path))
                    return new Database(new Model.Object[0]);
                using (var connection = Open(path))
                    return new Database(connection.Table<ObjectRow>().ToList().Select(Deserialize).Where(x => x != null).ToArray());
            }
        }

        static Model.Object Deserialize(ObjectRow row)
        {
            var type = typeof(Model.Object).Assembly.GetType(row.Type) ?? Type.GetType(row.Type);
            return type == null ? null : (Model.Object)JsonConvert.DeserializeObject(row.Content, type, json);
        }

        /// <summary>Writes the objects and deletes the keys in one commit.</summary>
        public static void Process(Guid fileId, Model.Object[] put, Guid[] delete, string userName = null, string description = null) =>
            Process(FileName(fileId), put, delete, userName, description);

        // The newer pages name a business by the UTF-8 bytes of its file name (its key as 32 hex digits).

        public static void Process(byte[] fileId, Model.Object[] put, string userName = null, string description = null) =>
            Process(FileName(Encoding.UTF8.GetString(fileId)), put, null, userName, description);

        public static void Process(byte[] fileId, Model.Object put, string userName = null, string description = null) =>
            Process(fileId, new[] { put }, userName, description);

        public static void Process(byte[] fileId, Guid delete, string userName = null, string description = null) =>
            Process(FileName(Encoding.UTF8.GetString(fileId)), null, new[] { delete }, userName, description);

        static void Process(string path, Model.Object[] put, Guid[] delete, string userName, string description)
        {
            lock (sync)
            {
                using (var connection = Open(path))
                {
                    var commit = new Commit { Key = Guid.NewGuid(), User = userName, Timestamp = DateTime.UtcNow, Description = description };
                    connection.RunInTransaction(() =>
                    {
                        foreach (var o in put ?? new Model.Object[0])
                        {
                            var row = new ObjectRow { Key = o.Key, Type = o.GetType().FullName, Content = JsonConvert.SerializeObject(o, json) };
                            connection.InsertOrReplace(row);
                            connection.Insert(new Change { Commit = commit.Key, Key = row.Key, Type = row.Type, Content = row.Content, User = userName, Timestamp = commit.Timestamp });
                        }
                        foreach (var key in delete ?? new Guid[0])
                        {
                            connection.Delete<ObjectRow>(key);
                            connection.Insert(new Change { Commit = commit.Key, Key = key, User = userName, Timestamp = commit.Timestamp });
                        }
                        connection.Insert(commit);
                    });
                }
            }
        }

        /// <summary>Removes every file of the data folder: the application starts empty.</summary>
        public static void Reset()
        {
            lock (sync)
            {
                foreach (var file in Directory.GetFiles(BaseDirectory, "*.manager"))
                    File.Delete(file);
            }
        }
    }

    /// <summary>The objects of one business as read at one moment.</summary>
    public sealed class Database : IEnumerable<Model.Object>
    {
        readonly Model.Object[] objects;

        public Database(Model.Object[] objects) { this.objects = objects; }

        public Model.Object SingleOrDefault(Guid key) => objects.SingleOrDefault(x => x.Key == key);

        public T SingleOrDefault<T>(Guid key) where T : Model.Object => objects.OfType<T>().SingleOrDefault(x => x.Key == key);
        public T SingleOrDefault<T>(Guid? key) where T : Model.Object => key == null ? null : SingleOrDefault<T>(key.Value);

        /// <summary>The one object of a kind kept under its type's key (a setting, a form's defaults): the stored one, else a new one.</summary>
        public T Single<T>() where T : Model.Object, new()
        {
            var key = Serialization.GetGuidByType(typeof(T));
            return SingleOrDefault<T>(key) ?? new T { Key = key };
        }

        public IEnumerator<Model.Object> GetEnumerator() => ((IEnumerable<Model.Object>)objects).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }
}
