/*
 * Small dialog that downloads an update package into memory, shows its progress, then writes the
 * packaged files to disk. StartDownload begins a FileDownload whose progress and completion events
 * may arrive off the UI thread; both are marshalled back with Invoke. On completion the bytes are
 * read as UpdateData, each UpdateFile is written out, a result message is shown and the form
 * closes. Cancel sets a flag, closes the form and stops the download, and after that both handlers
 * do nothing.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	public class UpdateDownloadForm : Form
	{
		private System.Windows.Forms.ProgressBar progressBarPercentageCompleted;
		private System.Windows.Forms.Button buttonCancel;

		private bool cancelled;
		private FileDownload download;

		public UpdateDownloadForm()
		{
			this.progressBarPercentageCompleted = new System.Windows.Forms.ProgressBar();
			this.buttonCancel = new System.Windows.Forms.Button();

			//progressBarPercentageCompleted
			this.progressBarPercentageCompleted.Location = new System.Drawing.Point(3,3);
			this.progressBarPercentageCompleted.Size = new System.Drawing.Size(296,24);

			//buttonCancel
			this.buttonCancel.Location = new System.Drawing.Point(224,30);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.FlatStyle = FlatStyle.System;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);

			//UpdateDownloadForm
			this.ClientSize = new System.Drawing.Size(302,56);
			this.Text = "Searcher - Downloading Updates";
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.CancelButton = buttonCancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Controls.Add(progressBarPercentageCompleted);
			this.Controls.Add(this.buttonCancel);
		}

		public void StartDownload(Uri updateUri)
		{
			MemoryStream ms = new MemoryStream();
			download = new FileDownload(updateUri, ms,  null);
			download.DownloadProgressChanged += new DownloadProgressEventHandler(download_DownloadProgressChanged);
			download.DownloadCompleted += new DownloadCompletedEventHandler(download_DownloadCompleted);
			download.Start();
		}

		private void download_DownloadProgressChanged(object sender, DownloadProgressEventArgs e)
		{
			// Once cancelled, calls are not marshalled; they drop through to the check below and
			// are ignored, so no Invoke is made on the closing form.
			if(this.InvokeRequired && !cancelled)
			{
				this.Invoke(new DownloadProgressEventHandler(download_DownloadProgressChanged),new object[] {sender, e});
				return;
			}
			if(!cancelled)
			{
				progressBarPercentageCompleted.Maximum = e.TotalBytesToReceive;
				progressBarPercentageCompleted.Value = e.BytesReceived;
			}
		}

		private void download_DownloadCompleted(object sender, DownloadCompletedEventArgs e)
		{
			if(this.InvokeRequired && !cancelled)
			{
				this.Invoke(new DownloadCompletedEventHandler(download_DownloadCompleted),new object[] {sender, e});
				return;
			}
			if(!cancelled)
			{
				Exception error= e.Error;
				try
				{
					if(error == null)
					{
						// get the MemoryStream out of the FileDownload
						MemoryStream ms = new MemoryStream(((MemoryStream)download.WriteStream).ToArray(),false);
						UpdateData updates = new UpdateData(ms);
						WriteUpdates(updates);
					}
				}
				catch(Exception ex)
				{
					// A failure while parsing or writing files is reported the same way as a
					// download error.
					error = ex;
				}
				finally
				{
					if(error != null)
					{
						string message = String.Concat("An error occured while updating Searcher.\n\nError Message:\n\n", error.Message);
						MessageBox.Show(message,"Searcher - Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						MessageBox.Show("Searcher has been successfully updated.  Changes will take place when Dashboard is next restarted.", "Searcher - Update Complete",MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					this.Close();
				}
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// The flag is set before closing so that events arriving during or after Close are
			// ignored by both handlers.
			cancelled = true;
			this.Close();
			if(download != null)
			{
				download.Stop();
			}
		}

		private void WriteUpdates(UpdateData data)
		{
			for(int i=0; i<data.Updates.Length; i++)
			{
				Stream writer = null;
				try
				{
					// The stored path may contain environment variables such as %APPDATA%, which
					// are expanded first, and FileMode.Create overwrites an existing file. If one
					// write throws, the files already written stay and the exception reaches the
					// completion handler.
					writer = new FileStream(Environment.ExpandEnvironmentVariables(data.Updates[i].Path), FileMode.Create, FileAccess.Write);
					writer.Write(data.Updates[i].File,0,data.Updates[i].File.Length);
				}
				finally
				{
					if(writer != null) {writer.Close();}
				}
			}
		}
	}
}
