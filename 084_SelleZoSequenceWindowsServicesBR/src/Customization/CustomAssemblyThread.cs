/*
 * Runs one configured custom type on its own thread. The constructor copies the type and interval
 * from the configuration element and creates the thread, and Start launches it. The thread body
 * creates an instance and calls Execute in a loop, pausing for interval milliseconds between runs.
 * Setting bAbort ends the loop at its next check.
 */
using System;
using System.Threading;
using SelleZo.Sequence.WindowsServices.BRS.Configuration;

namespace SelleZo.Sequence.WindowsServices.BRS.Customization
{
    class CustomAssemblyThread
    {
        #region private fields
        private Thread thread;
        private Type customAssemblyType;
        private int interval;
        #endregion

        #region internal fields
        /// <summary>
        /// Read at the top of each pass, so setting it lets the current Execute and Sleep finish
        /// before the loop exits.
        /// </summary>
        internal bool bAbort = false;
        #endregion

        public CustomAssemblyThread(CustomAssemblyConfigurationElement element)
        {
            this.customAssemblyType = element.Type;
            this.interval = element.Interval;
            thread = new Thread(new ThreadStart(ExecuteAssembly));
        }

        public void Start()
        {
            thread.Start();
        }

        private void ExecuteAssembly()
        {
            var assembly = Activator.CreateInstance(customAssemblyType);

            var exec = assembly as IBackgroundRuntimeServiceExecutable;
            var execEx = assembly as IBackgroundRuntimeServiceExecutableEx;

            // The extended interface is tested first, so a type implementing both gets the
            // overload that takes a context.
            if (execEx != null)
            {
                var context = new BackgroundRuntimeContext(BackgroundRuntimeService.Current);

                while (!bAbort)
                {
                    // For example, an interval of 0 exits before any run, while 60000 runs once a
                    // minute plus the run's own time.
                    if (interval <= 0) break;

                    execEx.Execute(context);
                    Thread.Sleep(interval);
                }
            }
            else if (exec != null)
            {
                while (!bAbort)
                {
                    if (interval <= 0) break;

                    exec.Execute();
                    Thread.Sleep(interval);
                }
            }
            else
            {
                throw new NullReferenceException("Could not create an instance of type: " + customAssemblyType.AssemblyQualifiedName);
            }
        }
    }
}
