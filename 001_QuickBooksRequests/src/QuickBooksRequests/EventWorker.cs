/*
 * Runs queued event scripts on a background thread for EventRunner, which shares the same
 * LineItemList as the queue and locks on it for every access. EventRunner.Enqueue adds a
 * QueuedEvent and starts a thread on ProcessQueue when none is alive. The loop here reads the
 * entry at index 0, runs its script through the engine, and passes the output, or null on failure,
 * to the event's callback through n. A failure also becomes a new "log" event pushed onto the same
 * queue, and the thread ends once stopped is set or after 20 idle passes.
 */
using System;
using System.Threading;

namespace QuickBooksRequests
{
    /// <summary> Executes queued events on a worker thread</summary>
    internal sealed class EventWorker
    {
        private EngineHost engine; // The engine host
        private LineItemList queue = null; // The message queue
        private string logFile = null; // The log file name
        /// <summary>
        /// Set by EventRunner.Stop under the queue lock and read once per loop pass, so an event
        /// already running finishes first.
        /// </summary>
        public bool stopped = false;

        public EventWorker(EngineHost a, LineItemList b, string c)
        {
            engine = a;
            queue = b;
            logFile = c;
        }

        /// <summary> Pulls and raises events until stopped or the queue stays empty</summary>
        public void ProcessQueue()
        {
            LineItemList jarOut = null;
            // Counts consecutive idle passes; reaching 20 ends this thread, and a later Enqueue
            // starts a fresh one.
            int idleCount = 0;
            while (!stopped && idleCount < 20)
            {
                // Don't do anything until the engine has a processor.
                if (engine.GetProcessor() == null)
                {
                    try
                    {
                        // Any exception from the sleep, such as an interrupt, ends the worker
                        // instead of retrying.
                        Thread.Sleep(500);
                    }
                    catch (System.Exception) { return; }
                    continue;
                }

                QueuedEvent message = null;
                lock (queue)
                {
                    if (queue.U() > 0)
                    {
                        message = (QueuedEvent)queue.t(0);
                        queue.e(0);
                    }
                    else
                    {
                        idleCount++;
                        MonitorUtil.e(queue, 100);
                        // An event that arrived during the wait clears the idle count, so the
                        // thread keeps running.
                        if (queue.U() > 0)
                            idleCount = 0;
                    }
                    MonitorUtil.c(queue);
                }

                if (message == null)
                    continue;

                idleCount = 0;
                try
                {
                    ProviderState scriptHandler = new ProviderState(null); // no source view
                    scriptHandler.W(true); // allows all functions, no matter what the other settings are.
                    IDocumentModel scriptData = engine.CreateRequest(scriptHandler, null, null);
                    RequestContext context = ((ProviderBridge)scriptData).B();
                    context.responseOptions.V = true;

                    engine.BindRequestBody(scriptData, new DataServiceAdapter(message.payload));
                    ((ProviderBridge)scriptData).c(message.eventName);
                    jarOut = scriptHandler.a();
                    // Inform the caller that the processing has finished.
                    if (message.callback != null)
                    {
                        message.callback.n(jarOut);
                    }
                }
                catch (System.Exception ex)
                {
                    if (message.callback != null)
                    {
                        // The callback is still invoked, with null, so a waiting sender gets an
                        // answer even on failure.
                        message.callback.n(null);
                    }
                    // A failing "log" event is not logged again, which keeps a broken log script
                    // from feeding itself; with no log file path nothing is queued.
                    if (!message.eventKind.ToLower().Equals("log") && logFile != null && !logFile.Equals(""))
                    {
                        // log it to file
                        DataRow2 param = new DataRow2();
                        param.PV("message", "Exception caused when trying to execute the event " + message.eventName + ".\n" + ExceptionFormatter.B(ex));
                        param.PV("type", "error");
                        param.PV("timestamp", ErrorLogger.Timestamp());
                        QueuedEvent emsg = new QueuedEvent(logFile, "log", param, null);
                        lock (queue)
                        {
                            queue.Add(emsg);
                            MonitorUtil.c(queue);
                        }
                    }
                }
            }
        }
    }
}
