// Stand-in for the Parse client SDK: an in-process store of the game server's tables, kept as JSON files in a folder (PARSE_STORE).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Parse
{
    /// <summary>
    /// An immutable query over one table: every Where/Or/Order/Limit returns a new query. The
    /// constraints form a predicate; q1.Or(q2) is (q1 OR q2), and constraints chained after it are
    /// ANDed onto the whole OR. FindAsync filters, sorts and limits the rows read from the store.
    /// </summary>
    public class ParseQuery<T> where T : ParseObject
    {
        readonly Func<ParseObject, bool> predicate;
        readonly List<KeyValuePair<string, bool>> order; // key, descending
        readonly int? limit;

        public ParseQuery(string className) : this(className, null, new List<KeyValuePair<string, bool>>(), null) { }

        ParseQuery(string className, Func<ParseObject, bool> predicate, List<KeyValuePair<string, bool>> order, int? limit)
        {
            ClassName = className;
            this.predicate = predicate;
            this.order = order;
            this.limit = limit;
        }

        public string ClassName { get; private set; }

        ParseQuery<T> With(Func<ParseObject, bool> p, List<KeyValuePair<string, bool>> o, int? l)
        {
            return new ParseQuery<T>(ClassName, p, o, l);
        }

        ParseQuery<T> Where(Func<ParseObject, bool> constraint)
        {
            Func<ParseObject, bool> before = predicate;
            return With(before == null ? constraint : o => before(o) && constraint(o), order, limit);
        }

        /// <summary>A constraint on the field's value; a row without the field does not match.</summary>
        ParseQuery<T> WhereField(string key, Func<object, bool> test)
        {
            return Where(o => { object v; return o.TryGetField(key, out v) && test(v); });
        }

        ParseQuery<T> WhereCompare(string key, object value, Func<int, bool> accept)
        {
            object target = ParseValues.Normalize(value);
            return WhereField(key, v => { int? c = ParseValues.Compare(v, target); return c.HasValue && accept(c.Value); });
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            object target = ParseValues.Normalize(value);
            return WhereField(key, v => ParseValues.AreEqual(v, target));
        }

        /// <summary>Also matches rows that do not have the field at all.</summary>
        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            object target = ParseValues.Normalize(value);
            return Where(o => { object v; return !(o.TryGetField(key, out v) && ParseValues.AreEqual(v, target)); });
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value) { return WhereCompare(key, value, c => c > 0); }
        public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value) { return WhereCompare(key, value, c => c >= 0); }

        /// <summary>(this OR other), keeping this query's order and limit.</summary>
        public ParseQuery<T> Or(ParseQuery<T> other)
        {
            Func<ParseObject, bool> a = predicate ?? (o => true), b = other.predicate ?? (o => true);
            return With(o => a(o) || b(o), order, limit);
        }

        public ParseQuery<T> OrderBy(string key) { return Ordered(key, false, true); }
        public ParseQuery<T> OrderByDescending(string key) { return Ordered(key, true, true); }
        public ParseQuery<T> ThenBy(string key) { return Ordered(key, false, false); }
        public ParseQuery<T> ThenByDescending(string key) { return Ordered(key, true, false); }

        ParseQuery<T> Ordered(string key, bool descending, bool restart)
        {
            List<KeyValuePair<string, bool>> o = restart ? new List<KeyValuePair<string, bool>>() : new List<KeyValuePair<string, bool>>(order);
            o.Add(new KeyValuePair<string, bool>(key, descending));
            return With(predicate, o, limit);
        }

        public ParseQuery<T> Limit(int count)
        {
            return With(predicate, order, count);
        }

        public async Task<IEnumerable<T>> FindAsync()
        {
            ParseClient.EnsureReachable();
            // The answer comes back on a later frame, as a server's would.
            await Task.Yield();
            return Find();
        }

        IEnumerable<T> Find()
        {
            List<JObject> rows;
            lock (ParseStore.Gate) rows = ParseStore.Read(ClassName);
            IEnumerable<ParseObject> found = rows.Select(r => ParseObject.FromRow(ClassName, r));
            if (predicate != null) found = found.Where(predicate);
            IOrderedEnumerable<ParseObject> sorted = null;
            foreach (KeyValuePair<string, bool> k in order)
            {
                string key = k.Key;
                Func<ParseObject, object> field = o => { object v; return o.TryGetField(key, out v) ? v : null; };
                IComparer<object> cmp = Comparer<object>.Create(ParseValues.SortCompare);
                sorted = sorted == null
                    ? (k.Value ? found.OrderByDescending(field, cmp) : found.OrderBy(field, cmp))
                    : (k.Value ? sorted.ThenByDescending(field, cmp) : sorted.ThenBy(field, cmp));
            }
            if (sorted != null) found = sorted;
            if (limit.HasValue) found = found.Take(Math.Max(0, limit.Value));
            return found.Cast<T>().ToList();
        }
    }
}
