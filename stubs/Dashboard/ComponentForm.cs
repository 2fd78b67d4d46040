// Stand-in for the Dashboard host program: the base of a component's preferences dialog.
using System.Drawing;
using System.Windows.Forms;

namespace STOPNetwork.Dashboard.Configuration
{
    public class ComponentForm : Form
    {
        private string title;

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        // Shows the title, keeps the location given before, and adds an OK button at the bottom that closes the form.
        public void InitializeForm()
        {
            Label labelTitle = new Label();
            Button buttonOK = new Button();

            labelTitle.Text = this.title;
            labelTitle.Font = new Font(this.Font.FontFamily, 12, FontStyle.Bold);
            labelTitle.Location = new Point(14, 12);
            labelTitle.AutoSize = true;

            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(this.ClientSize.Width - buttonOK.Width - 14, this.ClientSize.Height - buttonOK.Height - 12);

            this.Text = this.title;
            this.StartPosition = FormStartPosition.Manual;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.AcceptButton = buttonOK;
            this.Controls.Add(labelTitle);
            this.Controls.Add(buttonOK);
        }
    }
}
