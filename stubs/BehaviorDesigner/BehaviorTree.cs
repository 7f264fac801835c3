// Stand-in for the BehaviorDesigner plugin's runtime: the component that holds a tree of tasks and
// runs it. The tree is a text file under the Resources folder, named by the view option treeFile:
// one task a line, two spaces of indent a level (children under their parent), each line a task
// class name and an optional name=FriendlyName; '#' lines are comments.
// The tree is read at Start (or the first FindTaskWithName), then ticked once a frame from the root:
// tasks run one after another within a frame until one answers Running, which is resumed next frame.
// When the root ends (Success or Failure) the tree stops.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        // Path under the Resources folder, without ".txt" (a public string, so Instantiate copies it).
        public string treeFile;

        Task root;
        readonly List<Task> tasks = new List<Task>();
        bool finished;

        void Start()
        {
            Load();
        }

        void Update()
        {
            Load();
            if (finished || root == null) return;
            try
            {
                if (Run(root) != TaskStatus.Running) finished = true;
            }
            catch (Exception)
            {
                finished = true;
                throw;
            }
        }

        public Task FindTaskWithName(string name)
        {
            Load();
            return tasks.Find(t => t.FriendlyName == name);
        }

        internal TaskStatus Run(Task task)
        {
            if (!task.isRunning)
            {
                task.isRunning = true;
                task.OnStart();
            }
            var status = task.OnUpdate();
            if (status != TaskStatus.Running)
            {
                task.isRunning = false;
            }
            return status;
        }

        void Load()
        {
            if (root != null || string.IsNullOrEmpty(treeFile)) return;
            var file = Path.Combine(Resources.root ?? "", treeFile.Replace('/', Path.DirectorySeparatorChar) + ".txt");
            var stack = new List<Task>();
            Task top = null;
            tasks.Clear();
            var lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                var text = lines[i].Trim();
                if (text.Length == 0 || text[0] == '#') continue;
                string where = file + ":" + (i + 1) + ": ";
                int depth = (lines[i].Length - lines[i].TrimStart(' ').Length) / 2;
                if (depth > stack.Count || (depth == 0 && top != null)) throw new FormatException(where + "one root, and one level of indent more than the parent");
                var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var type = FindType(words[0]) ?? throw new FormatException(where + "unknown task class " + words[0]);
                var task = (Task)Activator.CreateInstance(type, true);
                task.FriendlyName = words[0];
                for (int k = 1; k < words.Length; k++)
                {
                    if (!words[k].StartsWith("name=")) throw new FormatException(where + "only name= may follow the class");
                    task.FriendlyName = words[k].Substring(5);
                }
                task.gameObject = gameObject;
                task.transform = transform;
                if (task is ParentTask p) p.tree = this;
                if (depth == 0) top = task;
                else
                {
                    if (!(stack[depth - 1] is ParentTask parent)) throw new FormatException(where + stack[depth - 1].GetType().Name + " takes no children");
                    parent.children.Add(task);
                }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(task);
                tasks.Add(task);
            }
            foreach (var t in tasks)
                if (t is ParentTask p && p.children.Count == 0) throw new FormatException(file + ": " + t.FriendlyName + " has no children");
            root = top ?? throw new FormatException(file + ": empty tree");
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // The plugin's own tasks first, then a Task subclass of that name in any loaded assembly.
        static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var known)) return known;
                Type hit = typeof(Task).Assembly.GetType("BehaviorDesigner.Runtime.Tasks." + name);
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (hit != null) break;
                    Type[] all;
                    try { all = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, x => x != null); }
                    hit = Array.Find(all, t => t.Name == name && !t.IsAbstract && typeof(Task).IsAssignableFrom(t));
                }
                return types[name] = hit;
            }
        }
    }
}
