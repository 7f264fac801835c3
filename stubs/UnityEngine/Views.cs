// Stand-in for Unity's engine API (headless): Resources.Load over a folder (JSON text assets, placeholder art, prefabs built from view files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static string rootDir;
        static bool rootKnown;
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();

        // The Resources folder: the first src/Resources found upward from the program's folder.
        public static string root
        {
            get
            {
                if (!rootKnown)
                {
                    rootKnown = true;
                    for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null && rootDir == null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) rootDir = Path.Combine(d.FullName, "src", "Resources");
                    if (rootDir == null) Debug.LogWarning("Resources: no src/Resources folder found");
                }
                return rootDir;
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            // Text assets are looked up only as .json files here, while Unity's Resources.Load
            // also finds text assets stored as .txt, .xml, .csv or .bytes.
            if (type == typeof(TextAsset))
            {
                var f = FileFor(path, ".json");
                return f == null ? null : new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
            }
            // A GameObject is built from a .txt view file rather than from a prefab. When Object
            // is asked for and no view file exists, the .json text asset is tried instead, while
            // Unity returns whatever asset sits at the path.
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                lock (templates)
                {
                    if (templates.TryGetValue(path, out var t)) return t;
                    var f = FileFor(path, ".txt");
                    if (f == null)
                    {
                        if (type == typeof(Object)) return Load(path, typeof(TextAsset));
                        Debug.LogWarning("Resources.Load: no view file for " + path);
                        return null;
                    }
                    return templates[path] = ViewFile.Build(f);
                }
            }
            // These four types never come back null in this stub: any path, present or not, yields
            // a cached empty placeholder named after the path. Unity returns null when no asset is
            // found.
            if (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(AudioClip))
            {
                lock (placeholders)
                {
                    if (placeholders.TryGetValue((type, path), out var p)) return p;
                    Object o = type == typeof(Sprite) ? new Sprite() : type == typeof(AudioClip) ? new AudioClip() : new Texture2D(1, 1);
                    o.name = path;
                    return placeholders[(type, path)] = o;
                }
            }
            // Any other type, Material or Font for example, gives null in this stub even when a
            // file exists, while Unity loads such assets.
            return null;
        }

        /// <summary>
        /// Reports done at once and frees nothing, unlike Unity, whose call runs over later frames
        /// and unloads unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

        static string FileFor(string path, string ext)
        {
            if (root == null) return null;
            var f = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar) + ext);
            return File.Exists(f) ? f : null;
        }
    }

    // A view file: one node a line, two spaces of indent per level. Tokens: the node's name, then component
    // class names, then key=value options (tag=, pos=x,y[,z], active=false; any other key sets the public
    // field or property of the first component that has it; for a field of a GameObject/Transform/Component
    // type the value is a Find path from that node, "." being the node).
    // Blank lines and lines starting with '#' are skipped. The result is a template outside the scene.
    static class ViewFile
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool referencesLoaded;

        internal static GameObject Build(string file)
        {
            var lines = File.ReadAllLines(file);
            var stack = new List<GameObject>();
            GameObject top = null;
            var links = new List<(Component comp, MemberInfo member, Type type, string value, int line)>();
            for (int i = 0; i < lines.Length; i++)
            {
                var raw = lines[i].TrimEnd();
                var text = raw.TrimStart(' ');
                if (text.Length == 0 || text[0] == '#') continue;
                string Where() => file + ":" + (i + 1) + ": ";
                int indent = raw.Length - text.Length;
                if (text[0] == '\t' || indent % 2 != 0) throw new FormatException(Where() + "indent with two spaces per level");
                int depth = indent / 2;
                if (depth == 0 ? top != null : depth > stack.Count) throw new FormatException(Where() + (depth == 0 ? "a view has one root node" : "indent goes deeper than one level"));
                var tokens = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (tokens[0].Contains("=")) throw new FormatException(Where() + "a line starts with the node's name");
                var g = new GameObject(tokens[0], false);
                if (depth == 0) top = g;
                else
                {
                    var p = stack[depth - 1].transform;
                    g.transform.parentT = p;
                    p.children.Add(g.transform);
                }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(g);
                var options = new List<string>();
                for (int k = 1; k < tokens.Length; k++)
                {
                    if (tokens[k].Contains("=")) { options.Add(tokens[k]); continue; }
                    var type = FindType(tokens[k]) ?? throw new InvalidOperationException(Where() + "unknown component class '" + tokens[k] + "'");
                    if (!typeof(Transform).IsAssignableFrom(type)) g.Attach((Component)Activator.CreateInstance(type, true));
                }
                foreach (var opt in options)
                {
                    int eq = opt.IndexOf('=');
                    string key = opt.Substring(0, eq), val = opt.Substring(eq + 1);
                    try
                    {
                        if (key == "tag") g.tag = val;
                        else if (key == "active") g.active = bool.Parse(val);
                        else if (key == "pos") g.transform.localPosition = (Vector3)Convert(val, typeof(Vector3));
                        else
                        {
                            var (comp, member, type) = FindMember(g, key);
                            if (comp == null) throw new FormatException("no component on this node has a public field or property '" + key + "'");
                            if (typeof(Object).IsAssignableFrom(type)) links.Add((comp, member, type, val, i + 1));
                            else Set(comp, member, Convert(val, type));
                        }
                    }
                    catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                    {
                        throw new FormatException(Where() + "option " + opt + ": " + e.Message, e);
                    }
                }
            }
            if (top == null) throw new FormatException(file + ": empty view");
            foreach (var (comp, member, type, value, line) in links)
            {
                var t = comp.transform.Find(value);
                Object target = t is null ? null : type == typeof(GameObject) ? t.gameObject : typeof(Transform).IsAssignableFrom(type) ? t : t.GetComponent(type);
                if (target is null) throw new FormatException(file + ":" + line + ": '" + value + "' does not lead to a " + type.Name + " from node " + comp.name);
                Set(comp, member, target);
            }
            return top;
        }

        static (Component, MemberInfo, Type) FindMember(GameObject g, string key)
        {
            foreach (var c in g.components)
            {
                var f = c.GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance);
                if (f != null && !f.IsInitOnly) return (c, f, f.FieldType);
                foreach (var p in c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    if (p.Name == key && p.SetMethod != null && p.SetMethod.IsPublic) return (c, p, p.PropertyType);
            }
            return (null, null, null);
        }

        static void Set(Component c, MemberInfo m, object v)
        {
            if (m is FieldInfo f) f.SetValue(c, v);
            else ((PropertyInfo)m).SetValue(c, v);
        }

        static float F(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        static object Convert(string v, Type t)
        {
            if (t == typeof(string)) return v;
            if (t == typeof(bool)) return bool.Parse(v);
            if (t == typeof(float)) return F(v);
            if (t == typeof(Vector3))
            {
                var p = v.Split(',');
                if (p.Length < 2 || p.Length > 3) throw new FormatException("expected x,y or x,y,z");
                return new Vector3(F(p[0]), F(p[1]), p.Length > 2 ? F(p[2]) : 0);
            }
            throw new FormatException("cannot set a " + t.Name + " from a view file");
        }

        // UnityEngine's own types first, then any loaded assembly by full name, then by short name.
        static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var known)) return known;
                var t = Search(name);
                if (t == null && !referencesLoaded)
                {
                    referencesLoaded = true;
                    LoadReferences();
                    t = Search(name);
                }
                if (t != null) types[name] = t;
                return t;
            }
        }

        static Type Search(string name)
        {
            foreach (var t in TypesOf(typeof(Object).Assembly)) if (t.Name == name && IsComponent(t)) return t;
            Type shortHit = null;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == typeof(Object).Assembly || a.IsDynamic) continue;
                foreach (var t in TypesOf(a))
                {
                    if (!IsComponent(t)) continue;
                    if (t.FullName == name) return t;
                    if (t.Name == name && (shortHit == null || (t.Namespace == null && shortHit.Namespace != null))) shortHit = t;
                }
            }
            return shortHit;
        }

        static bool IsComponent(Type t) => !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(Component).IsAssignableFrom(t);

        static IEnumerable<Type> TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, x => x != null); }
        }

        // The game's assembly may not be loaded yet when the first view is built.
        static void LoadReferences()
        {
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                var a = queue.Dequeue();
                if (!seen.Add(a.FullName)) continue;
                foreach (var r in a.GetReferencedAssemblies())
                {
                    if (r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || r.Name == "netstandard" || r.Name == "mscorlib") continue;
                    try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                }
            }
            try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
        }
    }
}
