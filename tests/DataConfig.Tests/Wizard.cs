/*
 * Runs the ConfigGuide program's Main on one shared STA thread that is fed from a static queue,
 * and waits until a visible FormMain with a handle exists. A background watcher then polls the
 * open forms for message-box windows, copies their text and closes them. The test thread reaches
 * the form's controls only through Invoke or BeginInvoke, so every control access happens on the
 * UI thread. Next clears the recorded messages, clicks btnNext, waits for the click to finish and
 * returns what appeared. Dispose closes the form, waits for Main to return and then stops the
 * watcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ConfigGuide;

namespace DataConfig.Tests
{
    /// <summary>
    /// Runs the wizard as Program.Main does, on its own UI thread, and drives its controls. Message
    /// boxes are closed as they appear and their text is kept.
    /// </summary>
    sealed class Wizard : IDisposable
    {
        /// <summary>
        /// Resolved once for the type; the watcher reads a box's text through it before closing the
        /// box.
        /// </summary>
        static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        readonly Thread watcher;
        /// <summary>
        /// Set in a finally block, so it is also set when Main throws; Dispose waits on it.
        /// </summary>
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        /// <summary>
        /// Guarded by a lock because the watcher adds to it while the test thread clears and copies
        /// it.
        /// </summary>
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// Only the watcher thread touches it. A box stays in OpenForms until its queued Close
        /// runs, so this keeps each box from being recorded twice.
        /// </summary>
        readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// Volatile so that the watcher loop sees the flag Dispose sets on another thread.
        /// </summary>
        volatile bool stopping;
        public FormMain Form { get; private set; }

        // Mono's WinForms posts every BackgroundWorker event to the thread that made the first
        // control, so each wizard runs on the same UI thread, one after the other.
        static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();
        /// <summary>
        /// Started when the Wizard type is initialized, before any constructor queues a Main.
        /// </summary>
        static readonly Thread ui = StartUiThread();

        static Thread StartUiThread()
        {
            // The registry folder is set before the wizard first reads the registry.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Host).TypeHandle);
            // The consuming loop runs queued actions one at a time, so a second wizard's Main
            // starts only after the first one's returns. It is a background thread so its endless
            // blocking wait doesn't keep the test process alive.
            var thread = new Thread(() => { foreach (Action work in uiWork.GetConsumingEnumerable()) work(); }) { IsBackground = true };
            // The apartment state has to be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        Wizard()
        {
            // Main is non-public, so it is looked up by reflection in the assembly that holds
            // FormMain.
            MethodInfo main = typeof(FormMain).Assembly.GetType("ConfigGuide.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // Invoke blocks the UI thread for as long as Main runs.
            uiWork.Add(() => { try { main.Invoke(null, null); } finally { ended.Set(); } });
            // Polls up to 30 seconds for the main form to be shown.
            Form = Until(() => Application.OpenForms.OfType<FormMain>().FirstOrDefault(f => f.IsHandleCreated && f.Visible));
            // The watcher starts only once the form is visible.
            watcher = new Thread(CloseMessageBoxes) { IsBackground = true };
            watcher.Start();
        }

        public static Wizard Start() => new Wizard();

        /// <summary>
        /// Calls get every 50 ms until it returns non-null. With the default 30 seconds that is
        /// about 600 tries. A timeout lists every open form as type:handle:visible to show what was
        /// on screen.
        /// </summary>
        public static T Until<T>(Func<T> get, int seconds = 30) where T : class
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
            {
                T value = get();
                if (value != null) return value;
            }
            throw new TimeoutException(string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ":" + f.IsHandleCreated + ":" + f.Visible)));
        }

        void CloseMessageBoxes()
        {
            while (!stopping)
            {
                // Copied with ToList because the UI thread can open and close forms during the
                // loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Message-box forms are nested types of MessageBox, which is what identifies
                    // them here.
                    if (box.GetType().DeclaringType != typeof(MessageBox) || !box.IsHandleCreated || !box.Visible) continue;
                    if (seen.Add(box))
                    {
                        lock (messages) messages.Add((string)MessageText.GetValue(box));
                        // BeginInvoke closes the box on its own thread without blocking the
                        // watcher.
                        box.BeginInvoke((Action)box.Close);
                    }
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Searches nested controls too; the index throws if no control has the name.
        /// </summary>
        public T Control<T>(string name) where T : Control => (T)Form.Controls.Find(name, true)[0];

        public void Set(string textBox, string text) => Form.Invoke((Action)(() => Control<TextBox>(textBox).Text = text));

        public T Read<T>(Func<T> read) => (T)Form.Invoke(read);

        /// <summary>Presses Next and returns the messages shown meanwhile.</summary>
        public List<string> Next()
        {
            lock (messages) messages.Clear();
            // BeginInvoke plus polling bounds the wait at 120 seconds when the click handler
            // blocks.
            IAsyncResult click = Form.BeginInvoke((Action)(() => Control<Button>("btnNext").PerformClick()));
            Until(() => click.IsCompleted ? "" : null, 120);
            // Rethrows any exception the click handler raised.
            Form.EndInvoke(click);
            // Gives the 50 ms watcher time to record boxes shown at the end of the click.
            Thread.Sleep(200);
            lock (messages) return messages.ToList();
        }

        /// <summary>The visible step panel: 1 for setup1, and so on.</summary>
        public int Step => Read(() => Enumerable.Range(1, 5).First(i => Control<Panel>("setup" + i).Visible));

        public List<string> Messages { get { lock (messages) return messages.ToList(); } }

        public void Dispose()
        {
            // Runs on the UI thread, then waits at most 30 seconds for Main to return.
            Form.Invoke((Action)(() => { Form.Close(); Form.Dispose(); }));
            ended.Wait(30000);
            stopping = true;
            watcher.Join(5000);
        }
    }
}
