/*
 * Tests the auto-update classes against a local WebServer: the update checker, a file download
 * with its progress and error reports, the UpdateData save and load round trip, and the download
 * form's failure and cancel paths. Each network test builds its own WebServer and fills Files, or
 * the Other hook, with the exact responses it needs. Events raised off the test thread are
 * collected under a lock and awaited with HostTest.WaitFor. Dialogs are answered through
 * HostTest.Answer, whose returned titles show which dialogs appeared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Belravan.Dashboard.Searcher.AutoUpdate;
using Xunit;

namespace Belravan.Dashboard.Searcher.Tests
{
    public class AutoUpdateTests
    {
        [Fact]
        public void UpdateChecker_ReportsOnlyAVersionNewerThanTheAssembly()
        {
            using (WebServer server = new WebServer())
            {
                List<UpdateFoundEventArgs> found = new List<UpdateFoundEventArgs>();
                // An update description is a version line, a newline, then the URI of the update
                // data. The two files differ only in version and target.
                server.Files["/old.txt"] = Encoding.ASCII.GetBytes("1.0.0.0\n" + server.Root + "old.xml");
                server.Files["/new.txt"] = Encoding.ASCII.GetBytes("1.0.0.1\n" + server.Root + "new.xml");
                foreach (string name in new[] { "old.txt", "new.txt" })
                {
                    // A fresh checker for each file keeps the two checks independent. The handler
                    // locks the list because the event may be raised off the test thread.
                    UpdateChecker checker = new UpdateChecker();
                    checker.UpdateLocation = new Uri(server.Root + name);
                    checker.UpdateFound += delegate (object sender, UpdateFoundEventArgs e) { lock (found) { found.Add(e); } };
                    checker.CheckForUpdates();
                }

                // The server counts a request only after answering it, so two requests means both
                // checks have been served.
                HostTest.WaitFor(() => server.Requests == 2 && found.Count == 1);
                // A half-second pause lets a late second UpdateFound arrive, so that Single()
                // below would fail on it rather than miss it.
                Thread.Sleep(500);
                Assert.Equal(new Uri(server.Root + "new.xml"), found.Single().UpdateUri);
                Assert.Equal(new Version(1, 0, 0, 1), found.Single().UpdateVersion);
            }
        }

        /// <summary>
        /// Starts a FileDownload into output with the state "state" and gathers progress reports
        /// under a lock. It pumps messages until DownloadCompleted fires and returns that event's
        /// arguments, failing after 15 seconds if completion never comes.
        /// </summary>
        private static DownloadCompletedEventArgs Download(Uri file, MemoryStream output, List<DownloadProgressEventArgs> progress)
        {
            DownloadCompletedEventArgs completed = null;
            FileDownload download = new FileDownload(file, output, "state");
            download.DownloadProgressChanged += delegate (object sender, DownloadProgressEventArgs e) { lock (progress) { progress.Add(e); } };
            download.DownloadCompleted += delegate (object sender, DownloadCompletedEventArgs e) { completed = e; };
            download.Start();
            HostTest.WaitFor(() => completed != null);
            return completed;
        }

        [Fact]
        public void FileDownload_ReportsProgressAndCompletesWithTheBytes()
        {
            // 10000 bytes cycling through 0 to 255, so a dropped, repeated or reordered chunk
            // changes the content compared below.
            byte[] body = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
            List<DownloadProgressEventArgs> progress = new List<DownloadProgressEventArgs>();
            MemoryStream output = new MemoryStream();
            using (WebServer server = new WebServer())
            {
                server.Files["/file"] = body;
                DownloadCompletedEventArgs completed = Download(new Uri(server.Root + "file"), output, progress);

                Assert.Null(completed.Error);
                Assert.Equal("state", completed.UserState);
                Assert.Equal(body, output.ToArray());
                // The final 10000-byte, 100 percent report is waited for rather than asserted at
                // once, so a report delivered after the completion still counts.
                HostTest.WaitFor(() => progress.Any(e => e.BytesReceived == 10000 && e.ProgressPercentage == 100));
                // At least two reports show progress was reported during the read, not only once
                // at the end.
                Assert.True(progress.Count > 1);
                // Every report must carry the full length the server declared.
                Assert.All(progress, e => Assert.Equal(10000, e.TotalBytesToReceive));
            }
        }

        [Fact]
        public void FileDownload_ReportsErrorsThroughDownloadCompleted()
        {
            using (WebServer server = new WebServer())
            {
                // Two paths answer by hand, and any other path returns false and falls through to
                // the server's 404.
                server.Other = context =>
                {
                    if (context.Request.Url.AbsolutePath == "/short")
                    {
                        // Declares 1000 bytes but sends only 10 and then aborts the connection, so
                        // the body ends early.
                        context.Response.ContentLength64 = 1000;
                        context.Response.OutputStream.Write(new byte[10], 0, 10);
                        context.Response.Abort();
                        return true;
                    }
                    if (context.Request.Url.AbsolutePath != "/chunked") return false;
                    // A chunked response carries no Content-Length.
                    context.Response.SendChunked = true;
                    context.Response.OutputStream.Write(new byte[] { 1 }, 0, 1);
                    context.Response.Close();
                    return true;
                };

                // Three failures, each expected as the Error of DownloadCompleted rather than as a
                // throw: a 404 gives a WebException, a body without a length gives
                // NotSupportedException, and a body cut short gives EndOfStreamException.
                Assert.IsAssignableFrom<System.Net.WebException>(Download(new Uri(server.Root + "missing"), new MemoryStream(), new List<DownloadProgressEventArgs>()).Error);
                Assert.IsType<NotSupportedException>(Download(new Uri(server.Root + "chunked"), new MemoryStream(), new List<DownloadProgressEventArgs>()).Error);
                Assert.IsType<EndOfStreamException>(Download(new Uri(server.Root + "short"), new MemoryStream(), new List<DownloadProgressEventArgs>()).Error);
            }
        }

        [Fact]
        public void UpdateData_SaveAndLoad_KeepTheFiles_AndRefuseADtd()
        {
            MemoryStream saved = new MemoryStream();
            // Includes bytes 0 and 255, an empty file, and a path with a percent sign and a
            // backslash, all of which must come back unchanged.
            new UpdateData(new[] { new UpdateFile(new byte[] { 0, 255, 7 }, "%HOME%\\a"), new UpdateFile(new byte[0], "b") }).Save(saved);

            // Loads from a fresh stream over the saved bytes, so it reads from position zero.
            UpdateData loaded = new UpdateData(new MemoryStream(saved.ToArray()));

            Assert.Equal(new[] { "%HOME%\\a", "b" }, loaded.Updates.Select(file => file.Path));
            Assert.Equal(new byte[] { 0, 255, 7 }, loaded.Updates[0].File);
            Assert.Empty(loaded.Updates[1].File);
            byte[] withDtd = Encoding.UTF8.GetBytes("<!DOCTYPE UpdateData [<!ENTITY x \"y\">]><UpdateData />");
            // A document with an internal DTD subset must be rejected by the loader with an
            // exception of any kind.
            Assert.ThrowsAny<Exception>(() => new UpdateData(new MemoryStream(withDtd)));
        }

        [Fact]
        public void DownloadForm_ReportsAMissingOrBrokenFile_AndCancelStopsQuietly()
        {
            using (WebServer server = new WebServer())
            {
                bool clientGone = false;
                // "<oops" is not well-formed XML, while the missing path answers 404, so the form
                // meets both a failed download and a failed parse.
                server.Files["/broken.xml"] = Encoding.ASCII.GetBytes("<oops");
                server.Other = context =>
                {
                    if (context.Request.Url.AbsolutePath != "/slow.xml") return false;
                    // Declares 1,000,000 bytes but sends 100 every 20 ms, about 5000 bytes a
                    // second. It keeps writing until a write throws once the client has gone,
                    // which sets clientGone.
                    context.Response.ContentLength64 = 1000000;
                    try
                    {
                        while (true)
                        {
                            context.Response.OutputStream.Write(new byte[100], 0, 100);
                            Thread.Sleep(20);
                        }
                    }
                    catch (Exception) { clientGone = true; }
                    return true;
                };

                // Both a missing and a broken file must show exactly one "Update Failed" dialog.
                // After OK, the form must dispose itself.
                foreach (string name in new[] { "missing.xml", "broken.xml" })
                {
                    UpdateDownloadForm form = new UpdateDownloadForm();
                    Assert.Equal(new[] { "Searcher - Update Failed" }, HostTest.Answer(() =>
                    {
                        form.Show();
                        form.StartDownload(new Uri(server.Root + name));
                        HostTest.WaitFor(() => form.IsDisposed);
                    }, HostTest.Click("OK")));
                }

                UpdateDownloadForm slow = new UpdateDownloadForm();
                List<Exception> failures = new List<Exception>();
                // Answer is given no steps here, so any dialog during the cancel fails the test:
                // cancelling must close the form quietly.
                HostTest.Answer(() =>
                {
                    slow.Show();
                    slow.StartDownload(new Uri(server.Root + "slow.xml"));
                    // Progress and the completion after a cancel run on pool threads, where the test host would swallow a throw: record it.
                    FileDownload download = (FileDownload)typeof(UpdateDownloadForm).GetField("download", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slow);
                    // The events are field-like, so reflection reads each handler from its backing
                    // field and puts a wrapper in its place. The wrapper calls the handler and
                    // records anything it throws.
                    FieldInfo progress = typeof(FileDownload).GetField("DownloadProgressChanged", BindingFlags.NonPublic | BindingFlags.Instance);
                    DownloadProgressEventHandler progressHandler = (DownloadProgressEventHandler)progress.GetValue(download);
                    progress.SetValue(download, new DownloadProgressEventHandler((sender, e) =>
                    {
                        try { progressHandler(sender, e); }
                        catch (Exception ex) { lock (failures) { failures.Add(ex); } }
                    }));
                    FieldInfo completed = typeof(FileDownload).GetField("DownloadCompleted", BindingFlags.NonPublic | BindingFlags.Instance);
                    DownloadCompletedEventHandler handler = (DownloadCompletedEventHandler)completed.GetValue(download);
                    completed.SetValue(download, new DownloadCompletedEventHandler((sender, e) =>
                    {
                        try { handler(sender, e); }
                        catch (Exception ex) { lock (failures) { failures.Add(ex); } }
                    }));
                    // Waits until some progress is shown, so Cancel arrives while the download is
                    // still in flight.
                    HostTest.WaitFor(() => HostTest.Find<ProgressBar>(slow).Value > 0);
                    HostTest.Find<Button>(slow, "Cancel").PerformClick();
                    // A read that ends as Cancel is pressed still reports its progress.
                    typeof(FileDownload).GetMethod("OnDownloadProgressChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(download, new object[] { new DownloadProgressEventArgs(50, null, 500000, 1000000) });
                    // The server only sees the client gone once the connection is dropped, which
                    // shows that Cancel stopped the transfer.
                    HostTest.WaitFor(() => clientGone);
                    // One more second of pumping gives late progress and completion callbacks time
                    // to run and throw, if they would.
                    DateTime settled = DateTime.Now.AddSeconds(1);
                    HostTest.WaitFor(() => DateTime.Now > settled);
                });
                Assert.True(slow.IsDisposed);
                Assert.Empty(failures);
            }
        }
    }
}
