/*
 * Dashboard component that turns typed text into a web search. The user picks a saved search from
 * the combo box and presses Go or Enter; the selected search's URL parts are joined around the
 * URL-encoded text and the result is launched. Preferences loaded at construction supply the
 * search list, mini mode, whether to check for updates and how the URL is opened, and they are
 * saved back when the control is disposed. Mini mode hides the combo box and moves the Go button
 * onto the text row, shrinking the component from 68 to 44 pixels high, while DBMode.Full hides
 * both the combo box and the button. The combo box lists searches in preference order, so its
 * selected index is used directly as an index into the search array.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Web;
using Belravan.Dashboard.Searcher.AutoUpdate;
using STOPNetwork.Dashboard.Components;
using STOPNetwork.Dashboard.Components.Controls;
using STOPNetwork.Dashboard.Components.Attributes;

namespace Belravan.Dashboard.Searcher
{
    [ComponentTitle("Searcher"),
    ComponentIcon("Searcher.png"),
    InitialHeight(68),
    HasPrefs()]
    public class SearcherControl : ComponentControl
    {
        #region Declarations

        private TextBox textBoxInput;
        private ComboBox comboBoxSearches;
        private ComponentButton buttonGo;
        private MenuItem miniMode;
        private SearcherPrefs pcPrefs;

        #endregion

        /// <summary>
        /// Prefs must load first, because CreateControls reads MiniMode and PopulateComboBox reads
        /// the search list.
        /// </summary>
        public SearcherControl()
        {
            this.LoadPrefs();

            this.CreateControls();
            this.LoadImages();
            this.PopulateComboBox();
        }

        // The update check answers on another thread, through Invoke, which needs the control's handle.
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.CheckForUpdates();
        }

        #region Methods

        /// <summary>
        /// Both items are inserted at index 0, so the menu ends up as Mini Mode, then a separator,
        /// then the base items.
        /// </summary>
        public override void CreateComponentMenu()
        {
            base.CreateComponentMenu();
            miniMode = new MenuItem("&Mini Mode", new EventHandler(this.miniMode_Click));

            this.thisComponentMenu.MenuItems.Add(0, new MenuItem("-"));
            this.thisComponentMenu.MenuItems.Add(0, miniMode);
        }

        /// <summary>
        /// Retry calls this method again, nesting one call per retry; Cancel falls back to default
        /// preferences, so pcPrefs is set whenever this returns.
        /// </summary>
        private void LoadPrefs()
        {
            try
            {
                if (File.Exists(SearcherPrefs.DefaultPath) == true)
                {
                    this.pcPrefs = new SearcherPrefs(SearcherPrefs.DefaultPath);
                }
                else
                {
                    this.pcPrefs = new SearcherPrefs();
                }
            }
            catch (Exception e)
            {
                if (MessageBox.Show("Your preferences could not be loaded.\n\nError Message:\n\n" + e.Message,
                    "Searcher - Error Loading Preferences", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) ==
                    DialogResult.Retry)
                {
                    this.LoadPrefs();
                }
                else
                {
                    // Default prefs
                    this.pcPrefs = new SearcherPrefs();
                }
            }
        }

        /// <summary>
        /// On Cancel the preferences are left unsaved and nothing further reports it.
        /// </summary>
        private void SavePrefs()
        {
            try
            {
                this.pcPrefs.Save(SearcherPrefs.DefaultPath);
            }
            catch (Exception e)
            {
                if (MessageBox.Show("Your preferences could not been saved.\n\nError Message:\n\n" + e.Message,
                    "Searcher - Error Saving Preferences", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) ==
                    DialogResult.Retry)
                {
                    this.SavePrefs();
                }
            }
        }

        /// <summary>
        /// The layout keeps a 3-pixel margin: a full-width text box is Width - 6, while beside the
        /// 20-pixel Go button it is Width - 29 and the button sits at Width - 23. For a 200-pixel
        /// control that puts the text box at 3 to 174 and the button at 177 to 197.
        /// </summary>
        private void CreateControls()
        {
            this.textBoxInput = new TextBox();
            this.comboBoxSearches = new ComboBox();
            this.buttonGo = new ComponentButton();

            #region Set Initial Properties

            this.textBoxInput.Location = new Point(3, 20);
            this.textBoxInput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.comboBoxSearches.Size = new Size(this.Width - 29, 21);
            this.comboBoxSearches.Location = new Point(3, 44);
            this.comboBoxSearches.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSearches.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.buttonGo.Size = new Size(20, 20);
            this.buttonGo.Click += new EventHandler(this.buttonGo_Click);
            this.buttonGo.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            #endregion
            #region Setup Controls For Mini Mode

            // This uses miniMode, which CreateComponentMenu creates, so that menu item must
            // already exist when this runs.
            if (this.pcPrefs.MiniMode == true)
            {
                this.miniMode.Checked = true;

                this.comboBoxSearches.Visible = false;

                this.textBoxInput.Size = new Size(this.Width - 29, 21);
                this.buttonGo.Location = new Point(this.Width - 23, 20);

                this.ResizeComponentToNoAnim(44);
            }
            else
            {
                this.textBoxInput.Size = new Size(this.Width - 6, 21);

                // Outside mini mode the button sits on the combo box row at y 44, beside the combo
                // box, which is also Width - 29 wide.
                this.buttonGo.Location = new Point(this.Width - 23, 44);
            }

            #endregion

            this.Controls.Add(textBoxInput);
            this.Controls.Add(comboBoxSearches);
            this.Controls.Add(buttonGo);
        }

        /// <summary>
        /// The resource image holds three 20x20 frames side by side at x 0, 20 and 40; each is
        /// cloned into its own bitmap for the button, and the source bitmap is then disposed.
        /// </summary>
        private void LoadImages()
        {
            Stream imageStream = null;

            try
            {
                imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Belravan.Dashboard.Searcher.SearcherButtons.png");
                Bitmap buttons = new Bitmap(imageStream);

                this.buttonGo.Images = new Bitmap[3] { buttons.Clone(new Rectangle(0, 0, 20, 20), buttons.PixelFormat),
                                                   buttons.Clone(new Rectangle(20, 0, 20, 20), buttons.PixelFormat),
                                                   buttons.Clone(new Rectangle(40, 0, 20, 20), buttons.PixelFormat)};
                buttons.Dispose();
                imageStream.Close();
            }
            finally
            {
                if (imageStream != null)
                {
                    imageStream.Close();
                }
            }
        }

        /// <summary>
        /// Runs only when AllowUpdates is set; the SEARCHER_UPDATE_LOCATION environment variable,
        /// when present, replaces the default update URI.
        /// </summary>
        private void CheckForUpdates()
        {
            if (this.pcPrefs.AllowUpdates == true)
            {
                UpdateChecker updater = new UpdateChecker();
                updater.UpdateLocation = new Uri(Environment.GetEnvironmentVariable("SEARCHER_UPDATE_LOCATION") ?? "http://updates.example/searcher/update.txt");
                updater.UpdateFound += new UpdateFoundEventHandler(this.Updater_UpdateFound);
                updater.CheckForUpdates();
            }
        }

        /// <summary>
        /// When called from another thread this re-enters itself through Invoke, so the question
        /// box and the download form are always created on the control's thread.
        /// </summary>
        private void Updater_UpdateFound(object sender, UpdateFoundEventArgs e)
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new UpdateFoundEventHandler(this.Updater_UpdateFound), new object[] { sender, e });
            }
            else
            {
                DialogResult result = MessageBox.Show("An update is avaiable for Searcher.  Would you like to download and install this update?",
                    "Searcher - Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

                if (result == DialogResult.Yes)
                {
                    UpdateDownloadForm form = new UpdateDownloadForm();
                    form.Show();
                    form.StartDownload(e.UpdateUri);
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Enter runs the search only under the same condition buttonGo_Click checks, and returns
        /// true to consume the key; otherwise, including Enter with empty text, the key goes to the
        /// base handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if ((this.comboBoxSearches.SelectedIndex != -1) && (this.textBoxInput.Text.Length != 0))
                {
                    this.buttonGo_Click(this, EventArgs.Empty);
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        /// <summary>
        /// BeginUpdate and EndUpdate hold redraws while the list is rebuilt. This is also called
        /// after the preferences dialog, since the search list may have changed there, and the
        /// selection then resets to the first entry.
        /// </summary>
        private void PopulateComboBox()
        {
            this.comboBoxSearches.BeginUpdate();
            this.comboBoxSearches.Items.Clear();

            for (int index = 0; index < this.pcPrefs.Searches.Length; index++)
            {
                this.comboBoxSearches.Items.Add(this.pcPrefs.Searches[index].Name);
            }

            if (this.comboBoxSearches.Items.Count != 0)
            {

                this.comboBoxSearches.SelectedIndex = 0;
            }

            this.comboBoxSearches.EndUpdate();
        }

        #region Event Handlers

        /// <summary>
        /// This needs a selected search and non-empty text. With OpenNew set, the URL alone is
        /// passed to Process.Start, which leaves the choice of program to the system; otherwise
        /// BrowserLocation is started with the URL as its argument. Any launch failure is shown as
        /// a warning, not rethrown.
        /// </summary>
        private void buttonGo_Click(object sender, EventArgs e)
        {
            if ((this.comboBoxSearches.SelectedIndex != -1) && (this.textBoxInput.Text.Length != 0))
            {
                try
                {
                    if (this.pcPrefs.OpenNew == true)
                    {
                        Process.Start(this.pcPrefs.Searches[this.comboBoxSearches.SelectedIndex].UrlPart1 +
                            HttpUtility.UrlEncode(this.textBoxInput.Text) + this.pcPrefs.Searches[this.comboBoxSearches.SelectedIndex].UrlPart2);
                    }
                    else
                    {
                        Process.Start(this.BrowserLocation, this.pcPrefs.Searches[this.comboBoxSearches.SelectedIndex].UrlPart1 +
                            HttpUtility.UrlEncode(this.textBoxInput.Text) + this.pcPrefs.Searches[this.comboBoxSearches.SelectedIndex].UrlPart2);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Your Internet Browser could not be launched.\n\nError Message:\n\n" + ex.Message,
                        "Searcher - Error Launching Internet Browser.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

        }

        /// <summary>
        /// Toggles MiniMode and applies the same layout CreateControls uses for that state; the
        /// flag is persisted by SavePrefs when the control is disposed.
        /// </summary>
        private void miniMode_Click(object sender, EventArgs e)
        {
            if (this.pcPrefs.MiniMode == true)
            {
                this.pcPrefs.MiniMode = false;
                this.miniMode.Checked = false;

                this.comboBoxSearches.Visible = true;

                this.textBoxInput.Width = this.Width - 6;
                this.buttonGo.Top = 44;

                this.ResizeComponentTo(68);
            }
            else
            {
                this.pcPrefs.MiniMode = true;
                this.miniMode.Checked = true;

                this.comboBoxSearches.Visible = false;

                this.textBoxInput.Width = this.Width - 29;
                this.buttonGo.Top = 20;

                this.ResizeComponentTo(44);
            }
        }

        #endregion

        /// <summary>
        /// Auto-hide is halted while the modal dialog is open and resumed after it closes, and the
        /// form is placed by CalculateFormLocation from its own size.
        /// </summary>
        public override void ShowPreferences()
        {
            base.ShowPreferences();

            using (SearcherPrefsForm form = new SearcherPrefsForm())
            {
                this.HaltAutoHide();
                form.Preferences = this.pcPrefs;
                form.Location = this.CalculateFormLocation(form.Width, form.Height);
                form.InitializeForm();
                form.ShowDialog();
                this.ResumeAutoHide();
            }

            this.PopulateComboBox();
        }

        /// <summary>
        /// In DBMode.Full only the full-width text box shows, at 44 pixels high; the hidden combo
        /// box keeps its selection, so Enter still searches with it. Any other mode restores the
        /// layout for the current MiniMode.
        /// </summary>
        public override void SwitchMode(STOPNetwork.Dashboard.Components.DBMode mode)
        {
            base.SwitchMode(mode);

            if (mode == DBMode.Full)
            {
                this.textBoxInput.Width = this.Width - 6;

                this.comboBoxSearches.Visible = false;
                this.buttonGo.Visible = false;

                this.ResizeComponentToNoAnim(44);
            }
            else
            {
                this.buttonGo.Visible = true;

                if (this.pcPrefs.MiniMode == true)
                {
                    this.comboBoxSearches.Visible = false;

                    this.textBoxInput.Width = this.Width - 29;
                    this.buttonGo.Top = 20;

                    this.ResizeComponentToNoAnim(44);
                }
                else
                {
                    this.comboBoxSearches.Visible = true;

                    this.textBoxInput.Width = this.Width - 6;
                    this.buttonGo.Top = 44;

                    this.ResizeComponentToNoAnim(68);
                }
            }

        }

        /// <summary>
        /// Preferences are saved on each Dispose call, before base disposal, whatever the value of
        /// disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.SavePrefs();

            base.Dispose(disposing);
        }

        #endregion
    }
}
