/*
 * Sets up AspFormsRuntime once per application domain, however many module instances ASP.NET
 * creates, using a double-checked lock on static fields; the static runtime field keeps that
 * single instance referenced.
 */
using System;
using System.Web;

namespace SelleZo.Sequence.Forms.Web
{
    public sealed class AspFormsHttpModule : IHttpModule 
    {
        static bool initialized = false;
        static object lockObj = new Object();
        static AspFormsRuntime runtime;

        public AspFormsHttpModule()
        {

        }

        public void Init(HttpApplication context)
        {
            if (!initialized)
            {
                lock (lockObj)
                {
                    // Rechecked under the lock because another Init may have finished setup while
                    // this one waited, and a second AspFormsRuntime constructor call would throw.
                    if (!initialized)
                    {
                        runtime = new AspFormsRuntime();
                        runtime.Initialize();
                        initialized = true;
                    }
                }
            }
        }

        public void Dispose()
        {
            //Nothing to do
        }
    }
}
