/*
 * Describes work for a managed worker thread: each ThreadTask bundles a task delegate, an optional
 * finished callback and an id, and the shorter constructors fill in null and -1. ManagedThread
 * holds the thread, an affinity value, a task queue and a kill flag. Kill only raises the flag,
 * while KillImmediately also aborts the thread.
 */
using System.Collections.Generic;
using System.Threading;

namespace FunGame
{
    public delegate void ThreadTaskDelegate();
    public delegate void TaskFinishedDelegate();

    /// <summary>
    /// Because this is a struct, a default ThreadTask has a null Task and a TaskId of 0, not the -1
    /// the constructors use.
    /// </summary>
    public struct ThreadTask
    {
        private ThreadTaskDelegate task;
        private TaskFinishedDelegate taskFinished;
        private int taskId;

        public ThreadTaskDelegate Task
        {
            get
            {
                return task;
            }
        }
        public TaskFinishedDelegate TaskFinished
        {
            get
            {
                return taskFinished;
            }
        }
        public int TaskId
        {
            get
            {
                return taskId;
            }
        }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished, int taskId)
        {
            this.task = task;
            this.taskFinished = taskFinished;
            this.taskId = taskId;
        }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished)
            : this(task, taskFinished, -1){}
        
        public ThreadTask(ThreadTaskDelegate task)
            : this(task, null, -1) { }
    }

    public partial class ManagedThread
    {
        private Thread thread;
        private int processorAffinity;
        private bool killThread;
        private Queue<ThreadTask> tasks;

        public ManagedThread(): this(-1){}

        public void Kill()
        {
            // This does not interrupt the thread; only the flag changes here.
            killThread = true;
        }

        public void KillImmediately()
        {
            killThread = true;
            // Thread.Abort raises a ThreadAbortException inside the target thread, so it can stop
            // a task partway through.
            thread.Abort();
        }
    }
}
