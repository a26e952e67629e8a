using System;
using System.Collections.Generic;
using System.Threading;
using DeviceAdapter;

namespace inMotionService
{
    /// <summary>
    /// Reads the messages of the instrument on a background thread. Replies and notifications are
    /// kept for waitForMessage; notifications are also handed to evtNotificationReceived, and a
    /// fatal error notification is stored until it is reset.
    /// </summary>
    internal class ReceiverThread
    {
        /// <summary>
        /// At most this many unclaimed messages are kept; older ones are dropped.
        /// </summary>
        private const int MAX_PENDING_MESSAGES = 64;

        private readonly CDeviceAdapter device;
        private readonly Thread thread;
        private readonly object sync = new object();
        private readonly LinkedList<ModernTimesMessage> pending = new LinkedList<ModernTimesMessage>();
        private volatile bool running = true;

        private InMotionFatalError fatalError;
        private int fatalErrorCount;
        private bool ovenTemperatureReached;

        /// <summary>
        /// Raised on the receiver thread for every notification (message ids of the Notif kind).
        /// </summary>
        public event EventHandler<ModernTimesMessage> evtNotificationReceived;

        public ReceiverThread(CDeviceAdapter device)
        {
            this.device = device;
            thread = new Thread(run) { IsBackground = true, Name = "InMotion receiver" };
            thread.Start();
        }

        /// <summary>
        /// Ends the thread; waits for it at most one second.
        /// </summary>
        public void stop()
        {
            running = false;
            if (Thread.CurrentThread != thread)
            {
                thread.Join(1000);
            }
            lock (sync)
            {
                Monitor.PulseAll(sync);
            }
        }

        private void run()
        {
            while (running)
            {
                ModernTimesMessage msg;
                try
                {
                    msg = device.receiveMessage(100);
                }
                catch (CDeviceAdapterException e)
                {
                    // the connection is gone; nothing more will arrive
                    e.finalize();
                    running = false;
                    break;
                }

                if (msg == null)
                {
                    continue;
                }

                bool notification = isNotification(msg.m_msgId);
                lock (sync)
                {
                    if (msg.m_msgId == (uint)EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifFatalError)
                    {
                        fatalError = new InMotionFatalError()
                        {
                            code = (EModernTimes_ErrorReason)param(msg, 0),
                            source = (EModernTimes_ErrorSource)param(msg, 1),
                            detail = (EModernTimes_ErrorDetail)param(msg, 2)
                        };
                        fatalErrorCount++;
                    }
                    else if (msg.m_msgId == (uint)EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifOvenTemperatureReached)
                    {
                        ovenTemperatureReached = true;
                    }

                    // pressure notifications come every few hundred ms and are only handed on
                    if (msg.m_msgId != (uint)EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifPXPressure)
                    {
                        pending.AddLast(msg);
                        while (pending.Count > MAX_PENDING_MESSAGES)
                        {
                            pending.RemoveFirst();
                        }
                    }
                    Monitor.PulseAll(sync);
                }

                if (notification)
                {
                    try
                    {
                        evtNotificationReceived?.Invoke(this, msg);
                    }
                    catch (Exception)
                    {
                        // a failing subscriber must not stop the reception
                    }
                }
            }
        }

        private static bool isNotification(uint msgId)
        {
            return msgId >= (uint)EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifOvenTemperatureReached
                && msgId <= (uint)EModernTimes_MsgIdCode.eModernTimes_MsgIdNotifFatalError;
        }

        private static uint param(ModernTimesMessage msg, int index)
        {
            return msg.m_params != null && msg.m_params.Length > index ? msg.m_params[index] : 0;
        }

        /// <summary>
        /// Takes the oldest kept message with the id, waiting up to timeoutMs for it. Returns null on
        /// timeout, and at once when a fatal error arrives meanwhile.
        /// </summary>
        public ModernTimesMessage waitForMessage(EModernTimes_MsgIdCode msgId, int timeoutMs)
        {
            return waitForMessage(msgId, timeoutMs, null);
        }

        /// <summary>
        /// Like waitForMessage, but only a message the filter accepts counts; messages with the id
        /// it rejects are stale replies to earlier commands and are dropped.
        /// </summary>
        public ModernTimesMessage waitForMessage(EModernTimes_MsgIdCode msgId, int timeoutMs, Func<ModernTimesMessage, bool> accept)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (sync)
            {
                int fatalErrorsBefore = fatalErrorCount;
                while (true)
                {
                    LinkedListNode<ModernTimesMessage> node = pending.First;
                    while (node != null)
                    {
                        LinkedListNode<ModernTimesMessage> next = node.Next;
                        if (node.Value.m_msgId == (uint)msgId)
                        {
                            pending.Remove(node);
                            if (accept == null || accept(node.Value))
                            {
                                return node.Value;
                            }
                        }
                        node = next;
                    }

                    int remaining = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0 || fatalErrorCount != fatalErrorsBefore || !running)
                    {
                        return null;
                    }
                    Monitor.Wait(sync, remaining);
                }
            }
        }

        /// <summary>
        /// Drops all kept messages.
        /// </summary>
        public void clear()
        {
            lock (sync)
            {
                pending.Clear();
            }
        }

        public bool isFatalError()
        {
            lock (sync)
            {
                return fatalError != null;
            }
        }

        public InMotionFatalError getFatalError()
        {
            lock (sync)
            {
                return fatalError ?? new InMotionFatalError();
            }
        }

        public void resetFatalError()
        {
            lock (sync)
            {
                fatalError = null;
            }
        }

        public void resetOvenTemperatureReachedFlag()
        {
            lock (sync)
            {
                ovenTemperatureReached = false;
            }
        }

        public bool isOvenTemperatureReached()
        {
            lock (sync)
            {
                return ovenTemperatureReached;
            }
        }
    }
}
