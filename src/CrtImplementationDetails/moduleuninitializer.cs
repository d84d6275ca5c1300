/*
 * Collects EventHandler callbacks on a stack and runs them when the current AppDomain unloads or
 * the process exits. The static constructor creates the single instance. Its private constructor
 * hooks one SingletonDomainUnload delegate to both the DomainUnload and ProcessExit events.
 * AddHandler pushes callbacks under the shared lock, and the unload handler enumerates the stack
 * under the same lock, so a push from another thread waits until the run finishes. A Stack
 * enumerates the newest item first, so callbacks run in reverse order of registration.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Guards the stack in both AddHandler and SingletonDomainUnload; the static constructor
        /// assigns it before it creates the instance.
        /// </summary>
        private readonly static object @lock;

        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // Passing lockTaken by ref lets the finally block release the monitor only if
                // Enter actually acquired it.
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the callback's code for a constrained region when it is added, so the
                // call at unload time does not have to prepare it.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            @lock = new object();
            ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // The same delegate serves both events, so a single method handles domain unload and
            // process exit.
            EventHandler eventHandler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += eventHandler;
            AppDomain.CurrentDomain.ProcessExit += eventHandler;
        }

        [PrePrepareMethod, SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // Stack enumeration yields the most recently pushed handler first, and every
                // handler receives the event's own source and arguments.
                IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ((EventHandler)enumerator.Current)(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
