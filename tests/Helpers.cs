/*
 * Shared test support. HostTest's static constructor points the config folder and the update
 * location at throwaway values before any test touches them, and each HostTest instance deletes
 * the prefs file before and after its test. HostTest also offers a recursive control search, a
 * message-pumping wait and an answerer for modal dialogs. WebServer serves fixed bodies from a
 * free loopback port. Tests run one at a time, as the assembly attribute requires, because they
 * share environment variables, the prefs file and the UI message loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Belravan.Dashboard.Searcher;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belravan.Dashboard.Searcher.Tests
{
    // The tests' own config folder, made as the host makes it, so that SearcherPrefs.DefaultPath points into it.
    public abstract class HostTest : IDisposable
    {
        /// <summary>
        /// A new folder name for each test run, made unique by the GUID.
        /// </summary>
        private static readonly string config = Path.Combine(Path.GetTempPath(), "searcher-tests-" + Guid.NewGuid().ToString("N"));

        static HostTest()
        {
            // A static constructor runs before the first use of any HostTest member, so these
            // variables are set before any prefs path or update location is read. The update
            // location is a loopback address, so update checks from controls opened in tests stay
            // on the machine.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("SEARCHER_UPDATE_LOCATION", "http://127.0.0.1:9/update.txt");
            Directory.CreateDirectory(Path.Combine(config, Path.Combine("Dashboard", "ComponentPrefs")));
        }

        /// <summary>
        /// Deleting before and after each test makes every test start from the defaults, whatever
        /// the previous test saved.
        /// </summary>
        protected HostTest()
        {
            File.Delete(SearcherPrefs.DefaultPath);
        }

        public void Dispose()
        {
            File.Delete(SearcherPrefs.DefaultPath);
        }

        /// <summary>
        /// Writes the prefs file that the next opened control loads at start.
        /// </summary>
        protected static void SavePrefs(bool miniMode, bool openNew, bool allowUpdates, params Search[] searches)
        {
            new SearcherPrefs(searches, miniMode, openNew, allowUpdates).Save(SearcherPrefs.DefaultPath);
        }

        /// <summary>
        /// Depth-first over Controls in order. Each child is tested before its own children, and a
        /// null text matches any control. Returns null when nothing matches.
        /// </summary>
        public static T Find<T>(Control parent, string text = null) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T;
                if (found != null && (text == null || found.Text == text)) return found;
                found = Find<T>(child, text);
                if (found != null) return found;
            }
            return null;
        }

        // Pumps messages until done() holds; fails after 15 seconds.
        public static void WaitFor(Func<bool> done)
        {
            DateTime deadline = DateTime.Now.AddSeconds(15);
            while (!done())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                // DoEvents lets UI-thread work, such as BeginInvoke callbacks and timer ticks, run
                // while the test thread waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // Runs open, answering the modal dialogs it shows in turn: each step acts on the dialog then on top.
        // A dialog with no step left, or one still open after 30 seconds, is cancelled and fails the test, so no test waits on one.
        public static List<string> Answer(Action open, params Action<Form>[] steps)
        {
            List<string> titles = new List<string>();
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            DateTime deadline = DateTime.Now.AddSeconds(30);
            Exception failure = null;
            bool pending = false;
            // A Windows Forms timer ticks on the UI thread every 50 ms, even inside a modal
            // dialog's message loop, so it can act on dialogs that open() is blocked showing.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The dialog on top is the last open form that is modal, visible and has no result
                // yet.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None);
                // pending stops a second step from being dequeued for the same dialog before the
                // first one has run.
                if (top == null || pending) return;
                if (queue.Count == 0 || failure != null || DateTime.Now > deadline)
                {
                    // The first failure is kept. Cancelling the dialog lets its modal loop end, so
                    // open() returns instead of hanging.
                    failure = failure ?? new Exception("unanswered dialog: " + top.Text);
                    top.DialogResult = DialogResult.Cancel;
                    return;
                }
                Action<Form> step = queue.Dequeue();
                titles.Add(top.Text);
                pending = true;
                // The step runs through BeginInvoke after the tick returns, so a step that opens a
                // further modal dialog does not block the timer handler.
                top.BeginInvoke((MethodInvoker)delegate
                {
                    pending = false;
                    try { step(top); }
                    catch (Exception e) { failure = e; top.DialogResult = DialogResult.Cancel; }
                });
            };
            timer.Start();
            try { open(); }
            finally { timer.Dispose(); }
            // Rethrows the first recorded failure. Any step left unused also fails the test.
            if (failure != null) throw failure;
            Assert.Empty(queue);
            return titles;
        }

        public static Action<Form> Click(string button)
        {
            return form => Find<Button>(form, button).PerformClick();
        }
    }

    // A static HTTP server on 127.0.0.1: path to body; a missing path answers 404.
    public sealed class WebServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string Root;
        public int Requests;

        /// <summary>
        /// Finds a free port by binding a TcpListener to port 0, reading the port it got and
        /// releasing it, then listening on that port.
        /// </summary>
        public WebServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        // Called for a path that isn't in Files, before the 404; it may answer itself and return true.
        public Func<HttpListenerContext, bool> Other = context => false;

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, which ends the serving thread.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    byte[] body;
                    // Keys are absolute paths, so they start with "/", for example "/file".
                    if (Files.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    else if (!Other(context))
                    {
                        context.Response.StatusCode = 404;
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
                // Counted after the answer, even a failed one, with Interlocked because the test
                // thread reads Requests.
                Interlocked.Increment(ref Requests);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
