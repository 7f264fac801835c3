// Stand-in for the Parse client SDK: an in-process store of the game server's tables, kept as JSON files in a folder (PARSE_STORE).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    /// <summary>
    /// One row of a table. A new object is created as a row on SaveAsync; an object with an
    /// ObjectId (fetched by a query, or CreateWithoutData) merges the fields set since into its row.
    /// </summary>
    public class ParseObject
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly HashSet<string> dirty = new HashSet<string>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }
        public string ObjectId { get; private set; }
        public DateTime? CreatedAt { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        /// <summary>A reference to an existing row; SaveAsync then updates only the fields set on it.</summary>
        public static ParseObject CreateWithoutData(string className, string objectId)
        {
            return new ParseObject(className) { ObjectId = objectId };
        }

        public object this[string key]
        {
            get
            {
                object value;
                if (!data.TryGetValue(key, out value)) throw new KeyNotFoundException("Key \"" + key + "\" is not on this " + ClassName);
                return value;
            }
            set
            {
                data[key] = ParseValues.Normalize(value);
                dirty.Add(key);
            }
        }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        /// <summary>Throws KeyNotFoundException when absent, InvalidCastException when not convertible.</summary>
        public T Get<T>(string key)
        {
            object value = this[key];
            object result;
            if (!ParseValues.TryConvert(value, typeof(T), out result))
                throw new InvalidCastException("\"" + key + "\" holds " + (value == null ? "null" : value.GetType().Name) + ", not " + typeof(T).Name);
            return (T)result;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored, result;
            if (data.TryGetValue(key, out stored) && ParseValues.TryConvert(stored, typeof(T), out result))
            {
                value = (T)result;
                return true;
            }
            value = default(T);
            return false;
        }

        public async Task SaveAsync()
        {
            ParseClient.EnsureReachable();
            await Task.Yield();
            Commit(Save(new[] { this }));
        }

        public static async Task SaveAllAsync(IEnumerable<ParseObject> objects)
        {
            ParseClient.EnsureReachable();
            List<ParseObject> list = objects.ToList();
            await Task.Yield();
            Commit(Save(list));
        }

        /// <summary>Back on the caller's context, the saved objects take their ids and dates.</summary>
        static void Commit(List<Action> commits)
        {
            foreach (Action commit in commits) commit();
        }

        /// <summary>The value a query sees for key; objectId, createdAt, updatedAt address the row itself.</summary>
        internal bool TryGetField(string key, out object value)
        {
            switch (key)
            {
                case "objectId": value = ObjectId; return ObjectId != null;
                case "createdAt": value = CreatedAt; return CreatedAt.HasValue;
                case "updatedAt": value = UpdatedAt; return UpdatedAt.HasValue;
                default: return data.TryGetValue(key, out value);
            }
        }

        internal static ParseObject FromRow(string className, JObject row)
        {
            ParseObject obj = new ParseObject(className);
            foreach (JProperty p in row.Properties())
            {
                switch (p.Name)
                {
                    case "objectId": obj.ObjectId = (string)p.Value; break;
                    case "createdAt": obj.CreatedAt = ParseStore.ParseDate(p.Value); break;
                    case "updatedAt": obj.UpdatedAt = ParseStore.ParseDate(p.Value); break;
                    default: obj.data[p.Name] = ParseValues.Decode(p.Value); break;
                }
            }
            return obj;
        }

        /// <summary>Writes the objects into their tables, one file rewrite per table. The returned
        /// actions give the objects their ids and dates once every table is written.</summary>
        static List<Action> Save(IList<ParseObject> objects)
        {
            List<Action> commits = new List<Action>();
            lock (ParseStore.Gate)
            {
                foreach (IGrouping<string, ParseObject> table in objects.GroupBy(o => o.ClassName))
                {
                    List<JObject> rows = ParseStore.Read(table.Key);
                    foreach (ParseObject obj in table) commits.Add(obj.ApplyTo(rows));
                    ParseStore.Write(table.Key, rows);
                }
            }
            return commits;
        }

        Action ApplyTo(List<JObject> rows)
        {
            string stamp = ParseStore.FormatDate(DateTime.UtcNow);
            JObject row;
            if (ObjectId == null)
            {
                row = new JObject { { "objectId", ParseStore.NewObjectId() }, { "createdAt", stamp } };
                rows.Add(row);
            }
            else
            {
                row = rows.FirstOrDefault(r => (string)r["objectId"] == ObjectId);
                if (row == null)
                    throw new ParseException(ParseException.ObjectNotFound, "Object not found: " + ClassName + " " + ObjectId);
            }
            foreach (string key in dirty) row[key] = ParseValues.Encode(data[key]);
            row["updatedAt"] = stamp;
            string id = (string)row["objectId"];
            DateTime? created = ParseStore.ParseDate(row["createdAt"]), updated = ParseStore.ParseDate(stamp);
            string[] saved = dirty.ToArray();
            return () =>
            {
                ObjectId = id;
                CreatedAt = created;
                UpdatedAt = updated;
                foreach (string key in saved) dirty.Remove(key);
            };
        }
    }
}
