// Stand-in for the Parse client SDK: an in-process store of the game server's tables, kept as JSON files in a folder (PARSE_STORE).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
    /// <summary>
    /// The tables: &lt;StorePath&gt;/&lt;Table&gt;.json, each a JSON array of rows with objectId, createdAt,
    /// updatedAt and the fields. Every read goes to the file, so separate runs and processes see
    /// each other's writes; every write replaces the file (temp file, then move).
    /// </summary>
    internal static class ParseStore
    {
        internal static readonly object Gate = new object();
        const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        static string TablePath(string table)
        {
            return Path.Combine(ParseClient.StorePath, table + ".json");
        }

        /// <summary>Reads a table (call under Gate). A table with no file yet is first seeded.</summary>
        internal static List<JObject> Read(string table)
        {
            string path = TablePath(table);
            if (!File.Exists(path)) Seed(table);
            List<JObject> rows = new List<JObject>();
            if (!File.Exists(path)) return rows;
            foreach (JToken row in ParseJson(File.ReadAllText(path, Encoding.UTF8)))
                if (row is JObject) rows.Add((JObject)row);
            return rows;
        }

        internal static void Write(string table, List<JObject> rows)
        {
            string path = TablePath(table);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string tmp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(tmp, new JArray(rows).ToString(Formatting.Indented), new UTF8Encoding(false));
            File.Move(tmp, path, true);
        }

        static void Seed(string table)
        {
            string dir = ParseClient.SeedPath;
            string seedFile = dir == null ? null : Path.Combine(dir, table + ".json");
            if (seedFile == null || !File.Exists(seedFile)) return;
            List<JObject> rows = new List<JObject>();
            string now = FormatDate(DateTime.UtcNow);
            foreach (JToken token in ParseJson(File.ReadAllText(seedFile, Encoding.UTF8)))
            {
                JObject row = token as JObject;
                if (row == null) continue;
                if (row["objectId"] == null) row["objectId"] = NewObjectId();
                if (row["createdAt"] == null) row["createdAt"] = now;
                if (row["updatedAt"] == null) row["updatedAt"] = now;
                rows.Add(row);
            }
            Write(table, rows);
            ParseClient.WriteLog("Parse stand-in: seeded " + table + " with " + rows.Count + " rows from " + seedFile);
        }

        static JArray ParseJson(string text)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JArray.Load(reader);
        }

        internal static string NewObjectId()
        {
            char[] id = new char[10];
            for (int i = 0; i < id.Length; i++) id[i] = IdChars[Random.Shared.Next(IdChars.Length)];
            return new string(id);
        }

        internal static string FormatDate(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }

        internal static DateTime? ParseDate(JToken token)
        {
            if (token is JObject) token = token["iso"];
            if (token == null || token.Type != JTokenType.String) return null;
            return DateTime.Parse((string)token, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }

    /// <summary>
    /// Field values. In memory a value is always one of: null, string, long, double, bool,
    /// DateTime (UTC), Dictionary&lt;string,object&gt;, List&lt;object&gt;.
    /// </summary>
    internal static class ParseValues
    {
        internal static JToken Encode(object value)
        {
            if (value == null) return JValue.CreateNull();
            if (value is string || value is bool) return new JValue(value);
            if (value is DateTime)
                return new JObject { { "__type", "Date" }, { "iso", ParseStore.FormatDate(ToUtc((DateTime)value)) } };
            // Every number is stored as a rounded Int64 in this stub, so setting 2.7 stores 3 and
            // setting 2.5 stores 2 (Convert rounds halves to even), unlike Parse, which keeps a
            // fractional number as a floating-point value.
            if (IsNumber(value)) return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is IDictionary)
            {
                JObject obj = new JObject();
                foreach (DictionaryEntry e in (IDictionary)value) obj[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = Encode(e.Value);
                return obj;
            }
            if (value is IEnumerable)
            {
                JArray arr = new JArray();
                foreach (object item in (IEnumerable)value) arr.Add(Encode(item));
                return arr;
            }
            // A ParseObject set as a field value ends here and throws in this stub, unlike Parse,
            // which stores it as a pointer to that object's row.
            throw new ArgumentException("Parse cannot store a value of type " + value.GetType().FullName);
        }

        internal static object Decode(JToken token)
        {
            switch (token == null ? JTokenType.Null : token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                case JTokenType.Integer: return Convert.ToInt64(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Float: return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Date: return ToUtc((DateTime)token);
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in token) list.Add(Decode(item));
                    return list;
                case JTokenType.Object:
                    if ((string)token["__type"] == "Date") return ParseStore.ParseDate(token).Value;
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = Decode(p.Value);
                    return dict;
                default: return token.ToString();
            }
        }

        /// <summary>Brings any settable value to its stored form (int becomes long, etc.).</summary>
        internal static object Normalize(object value)
        {
            return Decode(Encode(value));
        }

        /// <summary>An Unspecified DateTime is taken as UTC as it stands; a Local one is converted.</summary>
        static DateTime ToUtc(DateTime d)
        {
            return d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : DateTime.SpecifyKind(d, DateTimeKind.Utc);
        }

        static bool IsNumber(object v)
        {
            switch (Type.GetTypeCode(v.GetType()))
            {
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: return true;
                default: return false;
            }
        }

        /// <summary>Converts a stored value to the type a caller asks for; false when it cannot.</summary>
        internal static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            Type under = Nullable.GetUnderlyingType(type);
            if (value == null) return !type.IsValueType || under != null;
            if (under != null) type = under;
            if (type.IsInstanceOfType(value)) { result = value; return true; }
            if (IsNumber(value) && (type == typeof(decimal) || type.IsPrimitive && type != typeof(bool) && type != typeof(char)))
            {
                try { result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture); return true; }
                catch (Exception) { return false; } // out of range for the asked type
            }
            return false;
        }

        /// <summary>Compares two stored-form values: numbers numerically, strings ordinally,
        /// dates by value, bools false &lt; true. Null when the two cannot be compared.</summary>
        internal static int? Compare(object a, object b)
        {
            if ((a is long || a is double) && (b is long || b is double))
            {
                if (a is long && b is long) return ((long)a).CompareTo((long)b);
                return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            }
            if (a is string && b is string) return Math.Sign(string.CompareOrdinal((string)a, (string)b));
            if (a is DateTime && b is DateTime) return ((DateTime)a).CompareTo((DateTime)b);
            if (a is bool && b is bool) return ((bool)a).CompareTo((bool)b);
            return null;
        }

        /// <summary>Query equality.</summary>
        internal static bool AreEqual(object stored, object value)
        {
            if (stored == null || value == null) return stored == null && value == null;
            int? c = Compare(stored, value);
            if (c.HasValue) return c.Value == 0;
            return JToken.DeepEquals(Encode(stored), Encode(value));
        }

        /// <summary>Sort order: missing/null lowest, then bool, number, date, string, others.</summary>
        internal static int SortCompare(object a, object b)
        {
            int? c = Compare(a, b);
            return c.HasValue ? c.Value : Rank(a).CompareTo(Rank(b));
        }

        static int Rank(object v)
        {
            if (v == null) return 0;
            if (v is bool) return 1;
            if (v is long || v is double) return 2;
            if (v is DateTime) return 3;
            if (v is string) return 4;
            return 5;
        }
    }
}
