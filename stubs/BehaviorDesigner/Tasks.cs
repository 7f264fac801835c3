// Stand-in for the BehaviorDesigner plugin's runtime: the task types the battle's tree is made of.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public string FriendlyName;
        public GameObject gameObject;
        public Transform transform;

        public virtual void OnStart() { }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd() { }
    }

    public class Action : Task { }

    public class Conditional : Task { }

    public class Wait : Action
    {
        public SharedFloat waitTime = 1f;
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
