using System;
using System.IO;
using System.Threading;

namespace QuickBooksRequests
{
    /// <summary>
    /// Runs event scripts from one events folder. Invoke runs a script on the caller's thread.
    /// Enqueue hands the script to a single EventWorker thread, which is restarted whenever it is
    /// found dead.
    /// </summary>
    internal sealed class EventRunner
    {
        private string eventsPath;
        public EngineHost host = null;
        private EventWorker worker = null;
        private LineItemList queue = null;
        private Thread workerThread = null;

        public EventRunner(EngineHost b)
        {
            // The events folder is chosen in this order: "~/events" from the empty context model,
            // then an "events" folder under the host configuration, then "events" under the
            // current directory. The log script path below is fixed from that choice.
            IContextModel conf = EmptyContexts.CreateEmpty();
            if (conf != null)
            {
                this.eventsPath = conf.e("~/events");
            }
            else
                if (b.GetConfiguration() != null)
            {
                this.eventsPath = NameMapper.t(b.GetConfiguration(), "events");
            }
            else
            {
                this.eventsPath = NameMapper.t(".", "events");
            }
            host = b;
            queue = new LineItemList();
            // The log script
            string path = NameMapper.t(this.eventsPath, "log.mirorel");
            worker = new EventWorker(b, queue, path);
        }

        /// <summary> Tells the event service to stop</summary>
        public void Stop()
        {
            // This only sets the flag under the queue lock. The worker checks it at the top of its
            // loop, so a script already running finishes, and items still queued are left unrun.
            lock (queue)
            {
                worker.stopped = true;
            }
        }

        /// <summary> Determines whether or not the event script can be executed
        /// </summary>
        /// <param name="evt">The filename of the event to check for
        /// </param>
        public bool EventExists(string evt)
        {
            // The folder and name are joined without a request context, whereas Invoke and Enqueue
            // resolve through NameMapper.R.
            string path = NameMapper.t(this.eventsPath, evt);
            // Names with or without the extension find the same file: "log" and "log.mirorel" both
            // check log.mirorel.
            if (!path.EndsWith(".mirorel"))
            {
                path += ".mirorel";
            }
            return (File.Exists(path)) ? true : false;
        }

        public bool p(string evt)
        {
            return EventExists(evt);
        }

        public LineItemList a(string evt, DataRow2 p)
        {
            return Invoke(evt, p);
        }

        /// <summary> Request that a script file be run immediately and then
        /// return the result to the caller.
        /// Note: This function may cause the entire process to hang
        /// depending on the command(s) executed in the event script
        /// </summary>
        /// <param name="evt">File name of the script
        /// </param>
        /// <param name="p">Parameters to the script (swap variables, etc)
        /// </param>
        public LineItemList Invoke(string evt, DataRow2 p)
        {
            // The result stays null for an empty or null name, a missing host, a missing file, or
            // a script that throws.
            LineItemList retVal = null;
            try
            {
                // Set up the script to run
                if (evt == null || evt.Length < 1 || host == null)
                {
                    return null;
                }
                ProviderState op = new ProviderState(null); // no source view
                op.W(true);
                IDocumentModel sData = host.CreateRequest(op, null, null);
                RequestContext context = ((ProviderBridge)sData).B();
                // The path is resolved against the new request's context, so it can differ from
                // the one EventExists checks.
                string filePath = NameMapper.R(context, this.eventsPath, evt);
                if (!filePath.EndsWith(".mirorel"))
                {
                    filePath += ".mirorel";
                }
                if (File.Exists(filePath))
                {
                    // This is set before the body is bound and the script runs, the same order
                    // EventWorker uses.
                    context.responseOptions.V = true;
                    host.BindRequestBody(sData, new DataServiceAdapter(p));
                    ((ProviderBridge)sData).c(filePath);
                    retVal = op.a();
                }
            }
            catch (System.Exception ex)
            {
                // Failures of the "log" event itself are not logged again, which stops the
                // recursion at one level.
                if (!evt.ToLower().Equals("log"))
                {
                    // log it to file
                    DataRow2 param = new DataRow2();
                    param.PV("message", "Exception caused when trying to execute the event " + evt + ".\n" + ExceptionFormatter.B(ex));
                    param.PV("type", "error");
                    param.PV("timestamp", ErrorLogger.Timestamp());
                    // The error is logged synchronously through this same method, so the caller
                    // waits for the log script too.
                    Invoke("log", param);
                }
            }
            return retVal;
        }

        /// <summary> Adds a new execution event the queue</summary>
        /// <param name="evt">The name of the file to be executed
        /// </param>
        /// <param name="p">Parameters to be passed to the script
        /// </param>
        public void Enqueue(string evt, DataRow2 p, IRequestSender wp)
        {
            // When this returns early the callback is never called.
            if (NameMapper.a()) return;
            try
            {
                if (evt == null || evt.Length < 1 || host == null)
                {
                    // The caller's callback still gets exactly one answer, null, so anything
                    // waiting on it is released.
                    if (wp != null)
                    {
                        wp.n(null);
                    }
                    return;
                }

                ProviderState scriptHandler = new ProviderState(null); // no source view
                IDocumentModel scriptData = host.CreateRequest(scriptHandler, null, null);
                RequestContext context = ((ProviderBridge)scriptData).B();
                string filePath = NameMapper.R(context, this.eventsPath, evt);
                if (!filePath.EndsWith(".mirorel"))
                {
                    filePath += ".mirorel";
                }
                // If the file is missing, nothing is queued and wp is never called.
                if (File.Exists(filePath))
                {
                    // file exists, use it
                    QueuedEvent req = new QueuedEvent(filePath, evt, p, wp);
                    lock (queue)
                    {
                        queue.Add(req);
                        // A thread is started only when none exists or the previous one has left
                        // its loop, after idling or after Stop.
                        if (workerThread == null || (workerThread != null && (!workerThread.IsAlive)))
                        {
                            workerThread = new Thread(worker.ProcessQueue);
                            workerThread.Start();
                        }
                        MonitorUtil.c(queue);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (!evt.ToLower().Equals("log"))
                {
                    // log it to file
                    DataRow2 param = new DataRow2();
                    param.PV("message", "Exception caused when trying to execute the event " + evt + ".\n" + ExceptionFormatter.B(ex));
                    param.PV("type", "error");
                    param.PV("timestamp", ErrorLogger.Timestamp());
                    // wp is passed on to the log event, so the caller's callback receives the log
                    // script's result instead of the original event's.
                    Enqueue("log", param, wp);
                }
            }
        }
    }
}
