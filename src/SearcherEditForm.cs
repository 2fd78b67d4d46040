/*
 * Modal dialog for creating or editing one Search. The caller sets EditSearch, which copies the
 * search's name and URL parts into the text boxes, and Mode, which picks the window and group box
 * titles. When the dialog closes with OK, OnClosed writes the text boxes back into that same
 * Search object; Cancel leaves it unchanged. An icon loaded from the assembly's resources is
 * painted to the left of the description text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Belravan.Dashboard.Searcher
{
    public class SearcherEditForm : Form
    {
        /// <summary>
        /// This is painted by OnPaint and disposed in Dispose.
        /// </summary>
        private Bitmap bitmapSearch;
        private Label labelDescription;
        private GroupBox groupBoxEditSearch;
        private Label labelName;
        private TextBox textBoxName;
        private Label labelUrlPart1;
        private TextBox textBoxUrlPart1;
        private Label labelUrlPart2;
        private TextBox textBoxUrlPart2;
        private Button buttonOK;
        private Button buttonCancel;
        /// <summary>
        /// The Search being edited; OnClosed changes this object in place, so the caller sees the
        /// edits through its own reference.
        /// </summary>
        private Search editSearch;
        private SearcherEditFormMode mode;

        public SearcherEditForm()
        {
            this.labelDescription = new Label();
            this.groupBoxEditSearch = new GroupBox();
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.labelUrlPart1 = new Label();
            this.textBoxUrlPart1 = new TextBox();
            this.labelUrlPart2 = new Label();
            this.textBoxUrlPart2 = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();

            // GDI+ needs the stream behind a bitmap to stay open, so the image is copied into a
            // bitmap that does not depend on it, and only then is the stream closed.
            Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Belravan.Dashboard.Searcher.Search.png");
            using (Bitmap image = new Bitmap(imageStream))
            {
                this.bitmapSearch = new Bitmap(image);
            }
            imageStream.Close();

            // The description label starts at x 52, leaving room for the icon painted at 13, 13.
            this.labelDescription.Location = new Point(52, 13);
            this.labelDescription.Size = new Size(256, 76);
            this.labelDescription.Text = "Edit or create a Search by modifying the Name, URL Part 1 and 2 text boxes below.  The name is displayed in the Searcher Component. Url Part 1 and 2 are parts of the URL launched.  Once put on either side of the text searched, they make the final URL launched.";
            this.labelDescription.FlatStyle = FlatStyle.System;

            this.groupBoxEditSearch.Location = new Point(13, 96);
            this.groupBoxEditSearch.Size = new Size(295, 100);
            this.groupBoxEditSearch.FlatStyle = FlatStyle.System;

            this.labelName.Location = new Point(7, 23);
            this.labelName.Size = new Size(72, 14);
            this.labelName.Text = "Name:";
            this.labelName.FlatStyle = FlatStyle.System;

            this.textBoxName.Location = new Point(86, 20);
            this.textBoxName.Size = new Size(203, 20);

            this.labelUrlPart1.Location = new Point(7, 50);
            this.labelUrlPart1.Size = new Size(72, 14);
            this.labelUrlPart1.Text = "URL Part 1:";
            this.labelUrlPart1.FlatStyle = FlatStyle.System;

            this.textBoxUrlPart1.Location = new Point(86, 47);
            this.textBoxUrlPart1.Size = new Size(203, 20);

            this.labelUrlPart2.Location = new Point(7, 77);
            this.labelUrlPart2.Size = new Size(72, 14);
            this.labelUrlPart2.Text = "URL Part 2:";
            this.labelUrlPart2.FlatStyle = FlatStyle.System;

            this.textBoxUrlPart2.Location = new Point(86, 74);
            this.textBoxUrlPart2.Size = new Size(203, 20);

            this.buttonOK.Location = new Point(151, 208);
            this.buttonOK.Text = "OK";
            // Setting DialogResult on the buttons closes the modal dialog with that result when
            // clicked, and AcceptButton and CancelButton below map Enter and Escape to them.
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.FlatStyle = FlatStyle.System;

            this.buttonCancel.Location = new Point(233, 208);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.FlatStyle = FlatStyle.System;

            this.ClientSize = new Size(320, 243);
            this.Name = "SearcherEditForm";
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.groupBoxEditSearch);
            this.groupBoxEditSearch.Controls.Add(this.labelName);
            this.groupBoxEditSearch.Controls.Add(this.textBoxName);
            this.groupBoxEditSearch.Controls.Add(this.labelUrlPart1);
            this.groupBoxEditSearch.Controls.Add(this.textBoxUrlPart1);
            this.groupBoxEditSearch.Controls.Add(this.textBoxUrlPart2);
            this.groupBoxEditSearch.Controls.Add(this.labelUrlPart2);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
        }

        /// <summary>
        /// The setter reads the Search's fields at once, so it needs a non-null Search, and it
        /// should be set before the dialog is shown so the text boxes start filled.
        /// </summary>
        public Search EditSearch
        {
            get { return this.editSearch; }
            set
            {
                this.editSearch = value;

                this.textBoxName.Text = this.editSearch.Name;
                this.textBoxUrlPart1.Text = this.editSearch.UrlPart1;
                this.textBoxUrlPart2.Text = this.editSearch.UrlPart2;
            }
        }

        /// <summary>
        /// Any value other than SearcherEditFormMode.New gets the Edit Search titles.
        /// </summary>
        public SearcherEditFormMode Mode
        {
            get { return this.mode; }
            set
            {
                this.mode = value;

                if (this.mode == SearcherEditFormMode.New)
                {
                    this.Text = "New Search";
                    this.groupBoxEditSearch.Text = "New Search";
                }
                else
                {
                    this.Text = "Edit Search";
                    this.groupBoxEditSearch.Text = "Edit Search";
                }
            }
        }

        /// <summary>
        /// The icon is drawn at its own size after the base painting, so the background does not
        /// cover it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.DrawImage(this.bitmapSearch, 13, 13, this.bitmapSearch.Width, this.bitmapSearch.Height);
        }

        /// <summary>
        /// Copies back only on DialogResult.OK; Escape, Cancel or the close box leave the Search
        /// untouched, and editSearch must be set by the time OK is pressed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (this.DialogResult == DialogResult.OK)
            {
                this.editSearch.Name = this.textBoxName.Text;
                this.editSearch.UrlPart1 = this.textBoxUrlPart1.Text;
                this.editSearch.UrlPart2 = this.textBoxUrlPart2.Text;
            }
        }

        /// <summary>
        /// The bitmap copy is owned by the form and released only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.bitmapSearch.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
