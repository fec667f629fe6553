// Stand-in for the controller's active object library (Ixvera.IFace.AO): each active object
// runs the actions scheduled on it in order, on one background worker thread of its own.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Ixvera.IFace.AO
{
    public interface IActiveObject
    {
        void Schedule(Action action);

        /// <summary>True only on the active object's own worker thread.</summary>
        bool IsScheduled { get; }

        Inner<T> CreateInner<T>(T value);
    }

    /// <summary>Data owned by an active object, touched only by the actions it runs.</summary>
    public class Inner<T>
    {
        internal Inner(T value) { Value = value; }

        public T Value { get; }
    }

    public static class ActiveObjectFactory
    {
        public static IActiveObject CreateActiveObject() { return new ActiveObject(); }

        private class ActiveObject : IActiveObject
        {
            private readonly BlockingCollection<Action> mActions = new BlockingCollection<Action>();
            private readonly Thread mThread;

            internal ActiveObject()
            {
                mThread = new Thread(() =>
                {
                    foreach (Action action in mActions.GetConsumingEnumerable())
                        action();
                }) { IsBackground = true, Name = "ActiveObject" };
                mThread.Start();
            }

            public void Schedule(Action action) { mActions.Add(action); }

            public bool IsScheduled { get { return Thread.CurrentThread == mThread; } }

            public Inner<T> CreateInner<T>(T value) { return new Inner<T>(value); }
        }
    }
}
