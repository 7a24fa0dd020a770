// Stand-in for Firebase: the realtime database, replaced by an in-memory JSON tree on this machine that
// stores what is written, fills in server timestamps and raises ChildAdded; analytics only prints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public string DatabaseUrl { get; internal set; }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl) { app.DatabaseUrl = databaseUrl; }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetUserProperty(string name, string property) { Debug.Log("Analytics user property " + name + " = " + property); }
    }
}

namespace Firebase.Database
{
    public class DatabaseException : Exception { public DatabaseException(string message) : base(message) { } }
    public class DatabaseError { public string Message { get; internal set; } }
    public class DataSnapshot
    {
        public string Key { get; internal set; }
        /// <summary>An object reads as IDictionary&lt;string, object&gt;; numbers as long or double.</summary>
        public object Value { get; internal set; }
    }
    public class ChildChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        public DatabaseError DatabaseError { get; internal set; }
    }

    public class FirebaseDatabase
    {
        internal static Dictionary<string, object> root = new Dictionary<string, object>();
        internal static readonly Dictionary<string, List<EventHandler<ChildChangedEventArgs>>> listeners = new Dictionary<string, List<EventHandler<ChildChangedEventArgs>>>();
        internal static long pushes;
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }
        internal static void Reset() { root = new Dictionary<string, object>(); listeners.Clear(); }
    }

    public class DatabaseReference
    {
        readonly string[] path;
        internal DatabaseReference(string[] path) { this.path = path; }
        public string Key { get { return path.Length == 0 ? null : path[path.Length - 1]; } }
        static string Join(IEnumerable<string> parts) { return string.Join("/", parts); }

        public DatabaseReference Child(string pathString) { return new DatabaseReference(path.Concat(pathString.Split('/')).ToArray()); }

        /// <summary>A new child with a unique key that sorts after every key pushed before it.</summary>
        public DatabaseReference Push()
        {
            // Keys here are a dash, thirteen digits of Unix milliseconds and a seven-digit push
            // counter, e.g. "-" then 13 digits then "0000001"; Firebase's push IDs are twenty
            // characters from a 64-character alphabet.
            return Child("-" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString("D13") + (++FirebaseDatabase.pushes).ToString("D7"));
        }

        Dictionary<string, object> Node(IEnumerable<string> parts, bool create)
        {
            Dictionary<string, object> node = FirebaseDatabase.root;
            foreach (string part in parts)
            {
                if (!(node.TryGetValue(part, out object next) && next is Dictionary<string, object>))
                {
                    if (!create) return null;
                    node[part] = next = new Dictionary<string, object>();
                }
                node = (Dictionary<string, object>)next;
            }
            return node;
        }

        /// <summary>Stores the JSON here; malformed JSON faults the task.</summary>
        public Task SetRawJsonValueAsync(string jsonValue)
        {
            object value;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(jsonValue)) value = Read(document.RootElement);
            }
            catch (JsonException e) { return Task.FromException(new DatabaseException(e.Message)); }
            Dictionary<string, object> parent = Node(path.Take(path.Length - 1), true);
            bool added = !parent.ContainsKey(Key);
            // A JSON null is stored as a key holding null, whereas Firebase deletes the node when
            // null is written there.
            parent[Key] = value;
            // Only listeners on the immediate parent hear a new key; in Firebase a write that
            // creates missing parents also raises ChildAdded at listened paths higher up.
            if (added && FirebaseDatabase.listeners.TryGetValue(Join(path.Take(path.Length - 1)), out var handlers))
                foreach (var handler in handlers.ToList()) handler(this, Args(Key, value));
            return Task.CompletedTask;
        }

        static ChildChangedEventArgs Args(string key, object value) { return new ChildChangedEventArgs { Snapshot = new DataSnapshot { Key = key, Value = value } }; }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
                    if (d.Count == 1 && d.TryGetValue(".sv", out object sv) && "timestamp".Equals(sv)) return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    return d;
                case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>A new listener first gets each existing child, in key order.</summary>
        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add
            {
                Dictionary<string, object> node = Node(path, false);
                if (node != null)
                    foreach (string key in node.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList()) value(this, Args(key, node[key]));
                string at = Join(path);
                if (!FirebaseDatabase.listeners.ContainsKey(at)) FirebaseDatabase.listeners[at] = new List<EventHandler<ChildChangedEventArgs>>();
                FirebaseDatabase.listeners[at].Add(value);
            }
            remove
            {
                if (FirebaseDatabase.listeners.TryGetValue(Join(path), out var handlers)) handlers.Remove(value);
            }
        }
    }
}
