/*
 * Runs queued handler calls one at a time on a single background task that the constructor starts.
 * Add enqueues an item and signals an auto-reset event. The consumer then wakes, drains the queue
 * in order and waits again. Dispose cancels, wakes the consumer so it can exit, and blocks until
 * that task ends; after that, Add drops new items.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using DorvaTra.AppLog;

namespace DorvaTra.Common
{
    public sealed class EventsQueue : IDisposable
    {
        private readonly ConcurrentQueue<EventData> concurrentQueue;
        public volatile bool IsRunning;
        private readonly Task task;
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Auto-reset, so one Set releases a single wait. Several Adds during a drain leave it
        /// signalled, which causes at most one extra pass that finds the queue empty.
        /// </summary>
        private AutoResetEvent emptyEvent = new AutoResetEvent(false);

        public EventsQueue()
        {
            concurrentQueue = new ConcurrentQueue<EventData>();
            task = Task.Run(() => NonBlockingConsumer(concurrentQueue, tokenSource.Token));
        }

        public bool IsEmpty
        {
            // Turns true as soon as the last item is dequeued, before its handler finishes;
            // IsRunning covers that span.
            get { return concurrentQueue.Count == 0; }
        }

        public void Add(EventData item)
        {
            if (tokenSource.IsCancellationRequested)
                return;

            concurrentQueue.Enqueue(item);
            emptyEvent.Set();
        }

        private void NonBlockingConsumer(ConcurrentQueue<EventData> collection, CancellationToken cancellationToken)
        {
            while (emptyEvent.WaitOne())
            {
                if (cancellationToken.IsCancellationRequested)
                    return;

                do
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    if (collection.TryPeek(out _))
                    {
                        collection.TryDequeue(out var item);
                        IsRunning = true;
                        // Each handler must take two parameters, the remaining count and the event
                        // args. A handler that throws is logged and the queue goes on.
                        try
                        {
                            // Count is read after the dequeue, so with three items queued the
                            // first handler receives 2. A signature that does not match makes
                            // DynamicInvoke throw, and the catch below logs it.
                            item.Handler.DynamicInvoke(collection.Count, item.EventArgs);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("EventsQueue", ex);
                        }
                        finally
                        {
                            IsRunning = false;
                        }
                    }
                } while (collection.Count > 0);
            }
        }

        public void Dispose()
        {
            // Cancel must come before Set so the woken consumer sees the request; items still
            // queued are not run.
            tokenSource.Cancel();
            emptyEvent.Set();
            task.Wait();
            tokenSource.Dispose();
        }
    }

    public class EventData
    {
        public Delegate Handler { get; set; }
        public EventArgs EventArgs { get; set; }

        public EventData(Delegate handler, EventArgs eventArgs)
        {
            Handler = handler;
            EventArgs = eventArgs;
        }
    }
}
