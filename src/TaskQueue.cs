/*
 * Runs queued tasks one at a time. A task stays at the head of the queue while it runs; when it
 * calls Done, the queue removes and disposes it, then starts the next one. A task that finishes
 * inside Execute starts the next task on the same call stack, and Add during a running task only
 * enqueues.
 */
using System;
using Ixvera.Proglibs.Dus;
using System.Collections.Generic;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    internal abstract class ATask : IDisposable
    {
        internal abstract void Execute();

        internal bool Finished { get; private set; }
        private Action<ATask> mOnDone;

        /// <summary>
        /// The callback is stored before Execute because Execute may call Done immediately.
        /// </summary>
        internal void Start(Action<ATask> onDone)
        {
            mOnDone = onDone;
            Execute();
        }

        internal void Done()
        {
            Finished = true;
            mOnDone(this);
        }

        public virtual void Dispose() { /* Default implementation does nothing */ }
    }

    internal class TaskQueue
    {
        private Queue<ATask> mTasks = new Queue<ATask>();
        private bool mBusy;

        internal void Add(ATask task)
        {
            Dus.Trace2(task.GetType().Name);
            mTasks.Enqueue(task);
            ProcessNext();
        }

        internal void Done(ATask task)
        {
            Dus.Trace2("TASK_DONE [" + mTasks.Count + "]");
            mBusy = false;
            if (mTasks.Count > 0)
            {
                // The finished task must be the head, since ProcessNext started it by peeking
                // without dequeuing.
                Dus.Assert(task == mTasks.Peek(), "Wrong task");
                mTasks.Dequeue();
            }
            task.Dispose();
            ProcessNext();
        }

        private void ProcessNext()
        {
            if (mTasks.Count == 0)
            {
                Dus.Trace2("TASK_QUEUE_EMPTY");
                return;
            }
            if (!mBusy)
            {
                ATask task = mTasks.Peek();
                Dus.Trace2("TASK_START: " + task.ToString());
                mBusy = true;
                task.Start(Done);
            }
        }
    }
}
