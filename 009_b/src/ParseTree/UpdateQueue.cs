/*
 * Runs one background thread that refreshes queued CodeDocument objects once their due time has
 * passed. Enqueue stamps a due date and adds a document at most once. The worker loop polls the
 * shared static list, picks a due document, calls Update on it outside the list lock, then drops
 * it unless it became Dirty again. LockQueue and UnlockQueue keep a counter that pauses picking
 * while it is above zero. Start and Stop are reference counted, so the thread runs until the last
 * Stop. The list is guarded by a monitor on itself and the counter by a mutex.
 */
namespace ParseTree
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class UpdateQueue
    {
        protected static System.Threading.Thread m_UpdateThread;
        protected static AutoResetEvent m_Event;
        /// <summary>
        /// Doubles as the Suspended flag and the worker's exit signal.
        /// </summary>
        protected static bool m_Done = false;
        /// <summary>
        /// Number of Start calls not yet matched by Stop.
        /// </summary>
        protected static int refCount;

        /// <summary>
        /// Setting true makes the worker leave its loop at the start of its next pass, the same way
        /// Stop ends it; an Update already running finishes first.
        /// </summary>
        public static bool Suspended
        {
            get
            {
                return m_Done;
            }
            set
            {
                SuspendUpdates(value);
            }
        }


        private static void SuspendUpdates(bool value)
        {
            m_Done = value;
        }

        protected static List<CodeDocument> queue = new List<CodeDocument>();

        public static int Count
        {
            get
            {
                return GetCount();
            }
        }

        private static int GetCount()
        {
            return queue.Count;
        }

        /// <summary>
        /// The due date is updated even if the document is already queued, so enqueuing again
        /// reschedules it without adding a duplicate. A document enqueued with a due date of now
        /// plus 500 ms is picked no earlier than that.
        /// </summary>
        public static void Enqueue(CodeDocument document, DateTime dueDate)
        {
            List<CodeDocument> values = queue;
            System.Threading.Monitor.Enter(values);
            try
            {
                document.DueDate = dueDate;
                if (!queue.Contains(document))
                    queue.Add(document);
            }
            finally
            {
                System.Threading.Monitor.Exit(values);
            }
        }

        /// <summary>
        /// Worker loop: any exception inside a pass is swallowed and the next pass begins, so only
        /// Suspended ends it.
        /// </summary>
        public static void UpdateText()
        {
            while (true)
            {
                if (Suspended)
                    break;

                try
                {
                    m_Lock.WaitOne();
                    try
                    {
                        // While any lock request is outstanding, no document is picked. The worker
                        // waits up to 50 ms or until the event is set, then checks again.
                        if (m_NumberOfLockingRequests > 0)
                        {
                            m_Event.WaitOne(50, false);
                            continue;
                        }
                    }
                    finally
                    {
                        m_Lock.ReleaseMutex();
                    }

                    try
                    {
                        // An empty queue is polled every 20 ms.
                        if (queue.Count == 0)
                        {
                            m_Event.WaitOne(20, false);
                            continue;
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    CodeDocument currentObject = null;

                    List<CodeDocument> theList = queue;
                    System.Threading.Monitor.Enter(theList);
                    try
                    {
                        if (queue != null)
                        {
                            // Picks the first due document in insertion order, not the earliest
                            // due one, that no batch edit holds.
                            foreach (CodeDocument temp in queue)
                            {
                                if (temp.DueDate <= DateTime.Now && !temp.IsHeld)
                                {
                                    currentObject = temp;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(theList);
                    }

                    // Nothing is due yet, so the worker waits and polls again.
                    if (currentObject == null)
                    {
                        try
                        {
                            m_Event.WaitOne(20, false);
                        }
                        catch
                        {
                            continue;
                        }
                        continue;
                    }

                    bool draw = false;
                    CodeDocument control = currentObject;
                    System.Threading.Monitor.Enter(control);
                    try
                    {
                        // Only a document in state Value0 or Dirty is marked Updating and updated.
                        // Any other state sets draw, skips Update, and the document is still
                        // removed below.
                        ConstantKind status = currentObject.State;
                        if (
                                (status == ConstantKind.Value0)
                                |
                                (status == ConstantKind.Dirty)
                            )
                            currentObject.State = ConstantKind.Updating;
                        else
                            draw = true;
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(control);
                    }

                    // Update runs outside both the list lock and the document lock, so Enqueue and
                    // Remove are not blocked while it runs.
                    if (!draw)
                        currentObject.Update();

                    theList = queue;
                    System.Threading.Monitor.Enter(theList);
                    try
                    {
                        // Removal happens even after a failed or skipped update. A document
                        // whose text changed during Update (Dirty again) stays queued.
                        if (currentObject.State != ConstantKind.Dirty)
                            queue.Remove(currentObject);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(theList);
                    }
                }
                catch (Exception)
                {
                }
            }        
        }

        public static bool Contains(CodeDocument document)
        {
            List<CodeDocument> values = queue;
            System.Threading.Monitor.Enter(values);
            try
            {
                return queue.Contains(document);
            }
            finally
            {
                System.Threading.Monitor.Exit(values);
            }
        }

        public static void Remove(CodeDocument document)
        {
            List<CodeDocument> values = queue;
            System.Threading.Monitor.Enter(values);
            try
            {
                queue.Remove(document);
            }
            finally
            {
                System.Threading.Monitor.Exit(values);
            }
        }

        /// <summary>
        /// Calls nest: two LockQueue calls need two UnlockQueue calls before the worker resumes
        /// picking.
        /// </summary>
        public static void LockQueue()
        {
            m_Lock.WaitOne();
            try
            {
                ++m_NumberOfLockingRequests;
            }
            finally
            {
                m_Lock.ReleaseMutex();
            }
        }

        /// <summary>
        /// More unlocks than locks throw.
        /// </summary>
        public static void UnlockQueue()
        {
            m_Lock.WaitOne();
            try
            {
                --m_NumberOfLockingRequests;
                if (m_NumberOfLockingRequests < 0)
                    throw new Exception("Mismatched queue unlock");
            }
            finally
            {
                m_Lock.ReleaseMutex();
            }
        }

        protected static int m_NumberOfLockingRequests = 0;
        protected static System.Threading.Mutex m_Lock = new System.Threading.Mutex();

        /// <summary>
        /// Only the first call creates the thread and its wake event; later calls only raise the
        /// count. The thread inherits the caller's UI culture and runs at below-normal priority.
        /// </summary>
        public static void Start()
        {
            Suspended = false;
            refCount++;
            if (m_UpdateThread == null)
            {
                m_UpdateThread = new System.Threading.Thread(new ThreadStart(UpdateText));
                m_UpdateThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                m_Event = new AutoResetEvent(false);
                m_UpdateThread.Priority = ThreadPriority.BelowNormal;
                m_UpdateThread.Start();
            }
        }

        /// <summary>
        /// When the count drops to zero, the worker is flagged to stop, woken from any wait through
        /// the event, and joined. This call therefore blocks until the worker's current pass ends.
        /// After two Starts, the first Stop leaves the thread running.
        /// </summary>
        public static void Stop()
        {
            refCount--;
            if (refCount == 0)
            {
                Suspended = true;
                m_Event.Set();
                m_UpdateThread.Join();
                m_Event = null;
                m_UpdateThread = null;
            }
        }
    }
}
