// Stand-in for the BehaviorDesigner plugin's runtime: the task types the battle's tree is made of
// (Task, Action, Conditional, Wait) and the few composites and decorators its tree file uses.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public string FriendlyName;
        public GameObject gameObject;
        public Transform transform;

        internal bool isRunning;

        public virtual void OnStart() { }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }

    public class Action : Task { }

    public class Conditional : Task { }

    // Succeeds once waitTime seconds of game time have passed since it started; a Wait of 0 lasts
    // until the next frame.
    public class Wait : Action
    {
        public SharedFloat waitTime = 1f;
        float startTime;

        public override void OnStart()
        {
            startTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            return Time.time > startTime + waitTime.Value ? TaskStatus.Success : TaskStatus.Running;
        }
    }

    // A task with children; the tree runs a child through Run, which starts it, updates it and ends it.
    public abstract class ParentTask : Task
    {
        public readonly List<Task> children = new List<Task>();
        internal BehaviorTree tree;

        protected TaskStatus Run(Task child)
        {
            return tree.Run(child);
        }
    }

    // Runs its children in order until one fails (Failure) or all succeed (Success).
    public class Sequence : ParentTask
    {
        int index;

        public override void OnStart() { index = 0; }

        public override TaskStatus OnUpdate()
        {
            for (; index < children.Count; index++)
            {
                var status = Run(children[index]);
                if (status != TaskStatus.Success) return status;
            }
            return TaskStatus.Success;
        }
    }

    // Runs its child and answers Success whatever the child answered.
    public class ReturnSuccess : ParentTask
    {
        public override TaskStatus OnUpdate()
        {
            return Run(children[0]) == TaskStatus.Running ? TaskStatus.Running : TaskStatus.Success;
        }
    }

    // Runs its child again and again until it fails, then succeeds.
    public class UntilFailure : ParentTask
    {
        public override TaskStatus OnUpdate()
        {
            while (true)
            {
                var status = Run(children[0]);
                if (status == TaskStatus.Running) return status;
                if (status == TaskStatus.Failure) return TaskStatus.Success;
            }
        }
    }

    // Runs its child again and again until it succeeds.
    public class UntilSuccess : ParentTask
    {
        public override TaskStatus OnUpdate()
        {
            while (true)
            {
                var status = Run(children[0]);
                if (status != TaskStatus.Failure) return status;
            }
        }
    }
}

namespace BehaviorDesigner.Runtime
{
    public class SharedFloat
    {
        public float Value;

        public static implicit operator SharedFloat(float value)
        {
            return new SharedFloat { Value = value };
        }
    }
}
