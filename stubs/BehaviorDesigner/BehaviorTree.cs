// Stand-in for the BehaviorDesigner plugin's runtime: the component that holds a tree of tasks.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        public List<Task> tasks = new List<Task>();

        public Task FindTaskWithName(string name)
        {
            return tasks.Find(t => t.FriendlyName == name);
        }
    }
}
