// Stand-in for Behavior Designer (Opsive): Task, Action, Conditional, TaskStatus and the task
// attributes. A task runs inside a Behavior (see Behavior.cs), which calls its OnAwake, OnStart,
// OnUpdate and OnEnd.
using System;
using System.Collections;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>What a task reports after an update.</summary>
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    /// <summary>Base of every task: its owner tree, the owner's object and the callbacks the tree calls.</summary>
    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;

        /// <summary>The behaviour tree running this task.</summary>
        public Behavior Owner { get; internal set; }

        /// <summary>Once, when the tree starts.</summary>
        public virtual void OnAwake() { }

        /// <summary>Each time the task begins to run.</summary>
        public virtual void OnStart() { }

        /// <summary>Each frame while the task runs; Success or Failure ends it.</summary>
        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        /// <summary>When the task stops running.</summary>
        public virtual void OnEnd() { }

        /// <summary>When the tree has finished (every task ran, or one failed).</summary>
        public virtual void OnBehaviorComplete() { }

        /// <summary>Sets the task's fields back to their defaults (the editor's reset).</summary>
        public virtual void OnReset() { }

        internal void Bind(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
        }

        protected T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>Runs the coroutine on the owner tree.</summary>
        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }
    }

    /// <summary>A task that does something.</summary>
    public abstract class Action : Task
    {
    }

    /// <summary>A task that tests something: Success when true, Failure when false.</summary>
    public abstract class Conditional : Task
    {
    }

    /// <summary>The task's folder in the editor's task list.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }

    /// <summary>The task's description in the editor.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    /// <summary>The task's icon path in the editor.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TaskIconAttribute : Attribute
    {
        public TaskIconAttribute(string iconPath)
        {
            IconPath = iconPath;
        }

        public string IconPath { get; }
    }
}
