/*
 * Drives SearcherControl as a user would, inside the stub host's ComponentWindow: searching, mini
 * and full modes, editing preferences, loading and saving prefs, a broken prefs file, and an
 * update offer. Each test seeds the prefs file with SavePrefs when it needs to, reaches controls
 * with Find and answers dialogs with Answer. It then closes the window, which disposes the
 * component, and reads the saved prefs back. Deriving from HostTest deletes the prefs file around
 * each test, so a test without SavePrefs starts from the defaults.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Belravan.Dashboard.Searcher;
using Belravan.Dashboard.Searcher.AutoUpdate;
using STOPNetwork.Dashboard;
using STOPNetwork.Dashboard.Components.Controls;
using Xunit;

namespace Belravan.Dashboard.Searcher.Tests
{
    // What a user does with Searcher, run through SearcherControl in the host's window, as the host starts it.
    public class SearcherControlTests : HostTest
    {
        /// <summary>
        /// Mirrors the host: the component is created and shown in a ComponentWindow of its own.
        /// </summary>
        private static SearcherControl Open()
        {
            SearcherControl component = new SearcherControl();
            new ComponentWindow(component).Show();
            return component;
        }

        /// <summary>
        /// The saved prefs are read back only after this, since the tests expect them to be written
        /// when the component is disposed.
        /// </summary>
        private static void Close(SearcherControl component)
        {
            component.FindForm().Close();
            Assert.True(component.IsDisposed);
        }

        /// <summary>
        /// Single fails if the menu item is missing or appears twice.
        /// </summary>
        private static MenuItem MenuItem(SearcherControl component, string text)
        {
            return component.ContextMenu.MenuItems.Cast<MenuItem>().Single(item => item.Text == text);
        }

        private static void PressEnter(TextBox input)
        {
            // 0x100 is the Win32 WM_KEYDOWN message. PreProcessMessage lets Return be handled as
            // keyboard preprocessing would handle it, without a real key press.
            Message keyDown = Message.Create(input.Handle, 0x100, (IntPtr)Keys.Return, IntPtr.Zero);
            input.PreProcessMessage(ref keyDown);
        }

        private static void ClickGo(SearcherControl component)
        {
            // ComponentButton is a plain Control with no PerformClick, so its protected OnClick is
            // invoked through reflection.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find<ComponentButton>(component), new object[] { EventArgs.Empty });
        }

        [Fact]
        public void Search_StartsTheBrowserWithTheEncodedText_OnEnterOrGo()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string browser = Path.Combine(directory, "browser"), log = Path.Combine(directory, "log");
            Directory.CreateDirectory(directory);
            // The fake browser appends its first argument to the log, one line per launch.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> '" + log + "'\n");
            // Marks the script executable, which only makes sense on a Unix-like system.
            Process.Start("chmod", "+x " + browser).WaitForExit();
            // BROWSER is what the stub host's BrowserLocation reads.
            Environment.SetEnvironmentVariable("BROWSER", browser);
            SavePrefs(false, false, false, new Search("Web", "http://web.example/?q=", "&x=1"), new Search("Images", "http://images.example/"));
            SearcherControl component = Open();
            TextBox input = Find<TextBox>(component);

            // Go with empty text must show no dialog, and since the log later holds exactly two
            // lines, it must launch nothing either.
            Answer(() => ClickGo(component));
            // Expected to be encoded as "a+b%26c": the space becomes a plus and the ampersand
            // becomes %26.
            input.Text = "a b&c";
            Find<ComboBox>(component).SelectedIndex = 1;
            PressEnter(input);
            WaitFor(() => File.Exists(log));
            Find<ComboBox>(component).SelectedIndex = 0;
            ClickGo(component);
            WaitFor(() => File.ReadAllLines(log).Length == 2);

            // Each URL is UrlPart1, then the encoded text, then UrlPart2: the Images search has no
            // suffix and the Web search adds "&x=1".
            Assert.Equal(new[] { "http://images.example/a+b%26c", "http://web.example/?q=a+b%26c&x=1" }, File.ReadAllLines(log));
            // A browser path that does not exist must produce the launch-error dialog instead of a
            // throw.
            Environment.SetEnvironmentVariable("BROWSER", Path.Combine(directory, "missing"));
            Assert.Equal(new[] { "Searcher - Error Launching Internet Browser." }, Answer(() => PressEnter(input), Click("OK")));
            Close(component);
            Directory.Delete(directory, true);
        }

        [Fact]
        public void MiniMode_HidesTheSearchesAndShrinks_AndIsKept()
        {
            SearcherControl component = Open();
            // Starts from the defaults, with no prefs file.
            MenuItem(component, "&Mini Mode").PerformClick();

            Assert.True(MenuItem(component, "&Mini Mode").Checked);
            Assert.False(Find<ComboBox>(component).Visible);
            // Mini mode is 44 pixels high with the text box 29 pixels narrower than the component.
            // Normal mode is 68 high with it 6 pixels narrower.
            Assert.Equal(44, component.Height);
            Assert.Equal(component.Width - 29, Find<TextBox>(component).Width);
            Close(component);
            // The choice is saved on close and restored when the component is next opened.
            Assert.True(new SearcherPrefs(SearcherPrefs.DefaultPath).MiniMode);

            component = Open();
            Assert.Equal(44, component.Height);
            MenuItem(component, "&Mini Mode").PerformClick();
            Assert.True(Find<ComboBox>(component).Visible);
            Assert.Equal(68, component.Height);
            Assert.Equal(component.Width - 6, Find<TextBox>(component).Width);
            Close(component);
            Assert.False(new SearcherPrefs(SearcherPrefs.DefaultPath).MiniMode);
        }

        [Fact]
        public void SwitchMode_FullShowsOnlyTheText_NormalRestoresTheChosenLayout()
        {
            // Full mode is checked from both saved layouts, so leaving it must bring back
            // whichever layout was chosen.
            foreach (bool miniMode in new[] { false, true })
            {
                SavePrefs(miniMode, true, false, new Search("Web", "http://web.example/?q="));
                SearcherControl component = Open();
                // The View menu's only item, Full Mode, from the stub ComponentWindow.
                MenuItem fullMode = component.FindForm().Menu.MenuItems[0].MenuItems[0];

                fullMode.PerformClick();
                Assert.False(Find<ComboBox>(component).Visible);
                Assert.False(Find<ComponentButton>(component).Visible);
                // In full mode both the list and the button are hidden, so the text box is 6
                // pixels narrower than the component and the height is 44.
                Assert.Equal(component.Width - 6, Find<TextBox>(component).Width);
                Assert.Equal(44, component.Height);

                fullMode.PerformClick();
                Assert.True(Find<ComponentButton>(component).Visible);
                Assert.Equal(!miniMode, Find<ComboBox>(component).Visible);
                Assert.Equal(miniMode ? 44 : 68, component.Height);
                Assert.Equal(component.Width - (miniMode ? 29 : 6), Find<TextBox>(component).Width);
                Close(component);
            }
        }

        [Fact]
        public void Preferences_EditTheSearches_AndFillTheList()
        {
            SavePrefs(false, true, true, new Search("A", "http://a.example/"), new Search("B", "http://b.example/"), new Search("C", "http://c.example/"));
            SearcherControl component = Open();

            // Each step acts on the dialog then on top, whose title is recorded. Move Down makes
            // the list B, A, C. Edit changes A to A2 and returns to the prefs dialog. Index 0 (B)
            // is selected and deleted, and the "Searcher" confirmation is answered Yes. New adds
            // D, then the first check box is cleared and OK is pressed.
            string[] titles = Answer(() => MenuItem(component, "Preferences...").PerformClick(),
                Click("Move Down"),
                Click("Edit"),
                edit => { Find<TextBox>(edit, "A").Text = "A2"; Click("OK")(edit); },
                prefs => { Find<ListBox>(prefs).SelectedIndex = 0; Click("Delete")(prefs); },
                Click("Yes"),
                Click("New"),
                edit => { Find<TextBox>(edit, "").Text = "D"; Find<TextBox>(edit, "").Text = "http://d.example/"; Click("OK")(edit); },
                prefs => { Find<CheckBox>(prefs).Checked = false; Click("OK")(prefs); }).ToArray();

            Assert.Equal(new[] { "Searcher Preferences", "Searcher Preferences", "Edit Search", "Searcher Preferences", "Searcher",
                "Searcher Preferences", "New Search", "Searcher Preferences" }, titles);
            // B deleted, A edited where it moved to, and D appended at the end.
            Assert.Equal(new object[] { "A2", "C", "D" }, Find<ComboBox>(component).Items.Cast<object>());
            Close(component);
            SearcherPrefs saved = new SearcherPrefs(SearcherPrefs.DefaultPath);
            // Only the name of A was edited, so its URL stays.
            Assert.Equal(new[] { "http://a.example/", "http://c.example/", "http://d.example/" }, saved.Searches.Select(search => search.UrlPart1));
            // The first CheckBox found is the one tied to AllowUpdates, as this saved value shows.
            Assert.False(saved.AllowUpdates);
        }

        [Fact]
        public void Prefs_DefaultsWithoutAFile_SavedOnDispose_LoadedAtStart()
        {
            SearcherControl component = Open();
            // With no prefs file the list shows the default searches, and closing writes them:
            // eight searches, open-new and updates on, mini mode off.
            Assert.Equal(new SearcherPrefs().Searches.Select(search => search.Name), Find<ComboBox>(component).Items.Cast<string>());
            Close(component);
            SearcherPrefs saved = new SearcherPrefs(SearcherPrefs.DefaultPath);
            Assert.Equal(8, saved.Searches.Length);
            Assert.True(saved.OpenNew && saved.AllowUpdates && !saved.MiniMode);

            // A saved file replaces the defaults at start, including a UrlPart2 that must survive
            // the next save.
            SavePrefs(true, false, false, new Search("Only", "http://only.example/?q=", "&end"));
            component = Open();
            Assert.Equal(new object[] { "Only" }, Find<ComboBox>(component).Items.Cast<object>());
            Assert.Equal(44, component.Height);
            Close(component);
            saved = new SearcherPrefs(SearcherPrefs.DefaultPath);
            Assert.Equal("&end", saved.Searches.Single().UrlPart2);
            Assert.True(saved.MiniMode && !saved.OpenNew && !saved.AllowUpdates);
        }

        [Fact]
        public void Prefs_BrokenFile_AsksToRetryOrCancel()
        {
            SearcherControl component = null;
            // "<broken" is not valid XML, so loading fails and the error dialog appears while the
            // component opens.
            File.WriteAllText(SearcherPrefs.DefaultPath, "<broken");

            // The step mends the file before pressing Retry, so the retried load must read the new
            // single search.
            Assert.Equal(new[] { "Searcher - Error Loading Preferences" }, Answer(() => component = Open(),
                dialog => { SavePrefs(false, true, false, new Search("Mended")); Click("Retry")(dialog); }));
            Assert.Equal(new object[] { "Mended" }, Find<ComboBox>(component).Items.Cast<object>());
            Close(component);

            File.WriteAllText(SearcherPrefs.DefaultPath, "<broken");
            // Cancel gives up on the file and falls back to the eight default searches.
            Answer(() => component = Open(), Click("Cancel"));
            Assert.Equal(8, Find<ComboBox>(component).Items.Count);
            Close(component);
        }

        [Fact]
        public void Update_ANewerVersionAsks_AndYesWritesItsFiles()
        {
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            MemoryStream data = new MemoryStream();
            // The update's target path is an environment variable reference, and the test expects
            // the file to appear at the expanded path.
            new UpdateData(new[] { new UpdateFile(new byte[] { 1, 2, 3 }, "%SEARCHER_TEST_TARGET%") }).Save(data);
            Environment.SetEnvironmentVariable("SEARCHER_TEST_TARGET", target);
            using (WebServer server = new WebServer())
            {
                server.Files["/update.xml"] = data.ToArray();
                server.Files["/update.txt"] = System.Text.Encoding.ASCII.GetBytes("99.0.0.0\n" + server.Root + "update.xml\n");
                Environment.SetEnvironmentVariable("SEARCHER_UPDATE_LOCATION", server.Root + "update.txt");
                SavePrefs(false, true, true, new Search("Web"));
                SearcherControl component = null;
                try
                {
                    Assert.Equal(new[] { "Searcher - Update Available", "Searcher - Update Complete" }, Answer(() =>
                    {
                        component = Open();
                        // The test waits until the file is written and the download form is gone.
                        // The update offer is answered Yes and the completion notice OK.
                        WaitFor(() => File.Exists(target) && !Application.OpenForms.OfType<UpdateDownloadForm>().Any());
                    }, Click("Yes"), Click("OK")));
                }
                finally
                {
                    // Restored in finally so later tests again send update checks to the loopback
                    // address.
                    Environment.SetEnvironmentVariable("SEARCHER_UPDATE_LOCATION", "http://127.0.0.1:9/update.txt");
                }
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target));
                Close(component);
            }
            File.Delete(target);
        }
    }
}
