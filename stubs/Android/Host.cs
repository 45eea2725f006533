// Stand-in for the device: the app's main (UI) thread, and the screen, which prints what it
// shows and lets whoever drives the device (the launcher, a test) answer alerts and sheets.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Android
{
    public static class Host
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static readonly Thread MainThread = new Thread(Loop) { IsBackground = true, Name = "main" };

        /// <summary>Everything the screen showed, a line each.</summary>
        public static readonly List<string> Screen = new List<string>();

        /// <summary>Answers an alert as the person would: true for its accept button. Left alone: cancel.</summary>
        public static Func<AlertArguments, bool> AnswerAlert = alert => false;

        /// <summary>Answers an action sheet with the chosen button's text. Left alone: cancel.</summary>
        public static Func<ActionSheetArguments, string> AnswerSheet = sheet => sheet.Cancel;

        /// <summary>False on a device where no installed app can view a PDF.</summary>
        public static bool PdfViewerInstalled = true;

        static Host() => MainThread.Start();

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception ex) { Show("[crash] " + ex); }
            }
        }

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static T Run<T>(Func<T> func)
        {
            if (Thread.CurrentThread == MainThread)
                return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new InvalidOperationException("On the main thread: " + error.Message, error);
            return result;
        }

        public static void Run(Action action) => Run(() => { action(); return true; });

        /// <summary>Waits until the condition, read on the main thread, holds; false after the timeout.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!Run(condition))
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        public static void Show(string line)
        {
            lock (Screen)
                Screen.Add(line);
            Console.WriteLine(line);
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        }
    }
}
