// Stand-in for Behavior Designer (Opsive): Behavior and BehaviorTree, the component that runs a
// tree of tasks. The tree is built in Behavior Designer's editor, which is not here: the stand-in
// runs the tasks given to SetTasks (stand-in only) as one Sequence. When the tree starts every task
// gets OnAwake; then each frame the current task gets OnStart (when it begins) and OnUpdate; when it
// returns Success or Failure it gets OnEnd, and on Success the next task begins in the same frame,
// as a Sequence does. A Failure, or the last Success, ends the tree with that status.
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>A component that runs a tree of tasks on its object.</summary>
    public abstract class Behavior : MonoBehaviour
    {
        private readonly List<Task> _tasks = new List<Task>();
        private int _current;
        private bool _taskRunning;

        /// <summary>Inactive before the tree starts, Running while it runs, then Success or Failure.</summary>
        public TaskStatus ExecutionStatus { get; private set; } = TaskStatus.Inactive;

        /// <summary>
        /// Stand-in only: makes the tree a Sequence of these tasks (in order), binds them to this
        /// object and fills their null shared-variable fields with fresh variables (as Behavior
        /// Designer's serializer leaves them). The tree starts at the next Update.
        /// </summary>
        public void SetTasks(params Task[] tasks)
        {
            _tasks.Clear();
            _tasks.AddRange(tasks);
            foreach (Task task in tasks)
            {
                task.Bind(this);
                FillSharedVariables(task);
            }
            _current = 0;
            _taskRunning = false;
            ExecutionStatus = TaskStatus.Inactive;
        }

        protected virtual void Update()
        {
            if (_tasks.Count == 0 || ExecutionStatus == TaskStatus.Success || ExecutionStatus == TaskStatus.Failure)
            {
                return;
            }
            if (ExecutionStatus == TaskStatus.Inactive)
            {
                ExecutionStatus = TaskStatus.Running;
                foreach (Task task in _tasks)
                {
                    task.OnAwake();
                }
            }
            while (_current < _tasks.Count)
            {
                Task task = _tasks[_current];
                if (!_taskRunning)
                {
                    _taskRunning = true;
                    task.OnStart();
                }
                TaskStatus status = task.OnUpdate();
                if (status == TaskStatus.Running || status == TaskStatus.Inactive)
                {
                    return;
                }
                _taskRunning = false;
                task.OnEnd();
                if (status == TaskStatus.Failure)
                {
                    Complete(TaskStatus.Failure);
                    return;
                }
                _current++;
            }
            Complete(TaskStatus.Success);
        }

        private void Complete(TaskStatus status)
        {
            ExecutionStatus = status;
            foreach (Task task in _tasks)
            {
                task.OnBehaviorComplete();
            }
        }

        private static void FillSharedVariables(Task task)
        {
            for (System.Type t = task.GetType(); t != null && t != typeof(Task); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(SharedVariable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(task) == null)
                    {
                        field.SetValue(task, System.Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }
    }

    /// <summary>The behaviour tree component.</summary>
    public class BehaviorTree : Behavior
    {
    }
}
