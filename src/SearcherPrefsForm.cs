/*
 * Preferences page for editing a SearcherPrefs object's list of searches and its automatic-update
 * flag. Assigning Preferences copies the searches into a working ArrayList and fills the list box
 * from it. Every button then changes that list and keeps the list box in step, with item i showing
 * the Name of searchData[i], and selection changes decide which buttons are enabled. When the form
 * closes, the working list and the checkbox are written back into the same SearcherPrefs instance
 * that was assigned, so Preferences must be set before the form closes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using STOPNetwork.Dashboard.Components;
using STOPNetwork.Dashboard.Configuration;

namespace Belravan.Dashboard.Searcher
{
	public class SearcherPrefsForm : ComponentForm
	{
		private System.Windows.Forms.GroupBox groupBoxSearches;
		private System.Windows.Forms.ListBox listBoxSearches;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.GroupBox groupBoxUpdates;
		private System.Windows.Forms.CheckBox checkBoxCheckForUpdate;

		/// <summary>
		/// Working copy of the searches, in display order; preferences.Searches is only replaced
		/// from it on close.
		/// </summary>
		private ArrayList searchData;
		private SearcherPrefs preferences;

		public SearcherPrefsForm()
		{
			this.groupBoxSearches = new System.Windows.Forms.GroupBox();
			this.listBoxSearches = new System.Windows.Forms.ListBox();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.groupBoxUpdates = new System.Windows.Forms.GroupBox();
			this.checkBoxCheckForUpdate = new System.Windows.Forms.CheckBox();

			// groupBoxSearches
			this.groupBoxSearches.Location = new System.Drawing.Point(14, 48);
			this.groupBoxSearches.Size = new System.Drawing.Size(334, 216);
			this.groupBoxSearches.Text = "Searches";
			this.groupBoxSearches.FlatStyle = FlatStyle.System;

			// listBoxSearches
			this.listBoxSearches.Location = new System.Drawing.Point(7, 20);
			this.listBoxSearches.Size = new System.Drawing.Size(239, 160);
			this.listBoxSearches.SelectedIndexChanged += new System.EventHandler(this.listBoxSearches_SelectedIndexChanged);

			// buttonMoveUp
			this.buttonMoveUp.Location = new System.Drawing.Point(253, 74);
			this.buttonMoveUp.Text = "Move Up";
			this.buttonMoveUp.FlatStyle = FlatStyle.System;
			this.buttonMoveUp.Click += new EventHandler(this.buttonMoveUp_Click);
			// Move, Edit and Delete start disabled because nothing is selected until Preferences
			// fills the list.
			this.buttonMoveUp.Enabled = false;

			// buttonMoveDown
			this.buttonMoveDown.Location = new System.Drawing.Point(253, 103);
			this.buttonMoveDown.Text = "Move Down";
			this.buttonMoveDown.FlatStyle = FlatStyle.System;
			this.buttonMoveDown.Click += new EventHandler(this.buttonMoveDown_Click);
			this.buttonMoveDown.Enabled = false;

			// buttonNew
			this.buttonNew.Location = new System.Drawing.Point(7, 187);
			this.buttonNew.Text = "New";
			this.buttonNew.FlatStyle = FlatStyle.System;
			this.buttonNew.Click += new EventHandler(this.buttonNew_Click);

			// buttonEdit
			this.buttonEdit.Location = new System.Drawing.Point(89, 187);
			this.buttonEdit.Text = "Edit";
			this.buttonEdit.FlatStyle = FlatStyle.System;
			this.buttonEdit.Click += new EventHandler(this.buttonEdit_Click);
			this.buttonEdit.Enabled = false;

			// buttonDelete
			this.buttonDelete.Location = new System.Drawing.Point(171, 187);
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.FlatStyle = FlatStyle.System;
			this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
			this.buttonDelete.Enabled = false;

			// groupBoxUpdates
			this.groupBoxUpdates.Location = new Point(14,272);
			this.groupBoxUpdates.Size = new Size(334, 51);
			this.groupBoxUpdates.Text = "Automatic Updates";
			this.groupBoxUpdates.FlatStyle = FlatStyle.System;

			// checkBoxCheckForUpdate
			this.checkBoxCheckForUpdate.Location = new Point(7,20);
			this.checkBoxCheckForUpdate.Size = new Size(320,24);
			this.checkBoxCheckForUpdate.Text = "Automatically check for updates.";
			this.checkBoxCheckForUpdate.FlatStyle = FlatStyle.System;

			//SearcherPrefsForm
			this.ClientSize = new System.Drawing.Size(361, 370);
			this.Title = "Searcher Preferences";
			this.Controls.Add(groupBoxSearches);
			this.groupBoxSearches.Controls.Add(this.listBoxSearches);
			this.groupBoxSearches.Controls.Add(this.buttonMoveUp);
			this.groupBoxSearches.Controls.Add(this.buttonMoveDown);
			this.groupBoxSearches.Controls.Add(this.buttonNew);
			this.groupBoxSearches.Controls.Add(this.buttonEdit);
			this.groupBoxSearches.Controls.Add(this.buttonDelete);
			this.Controls.Add(groupBoxUpdates);
			this.groupBoxUpdates.Controls.Add(this.checkBoxCheckForUpdate);
		}

		public SearcherPrefs Preferences
		{
			get {return preferences;} 
			set
			{
				preferences = value;
				// The first assignment creates the list and later ones reuse it. Copying from the
				// array keeps reordering and deletions out of preferences until the form closes.
				if(searchData == null)
				{
					searchData = new ArrayList(preferences.Searches);
				}
				else
				{
					searchData.Clear();
					searchData.AddRange(preferences.Searches);
				}
				// Selects the first search when there is one, and through SelectedIndexChanged
				// this enables the matching buttons.
				PopulateListBox(0);
				this.checkBoxCheckForUpdate.Checked = preferences.AllowUpdates;
			}
		}

		/// <summary>
		/// Rebuilds every item from searchData, which drops the selection, then reselects select
		/// only when it is a valid index, so with an empty list nothing is selected. BeginUpdate
		/// and EndUpdate hold off redrawing while the items are replaced.
		/// </summary>
		private void PopulateListBox(int select)
		{
			listBoxSearches.BeginUpdate();
			listBoxSearches.Items.Clear();
			for(int i=0; i<searchData.Count; i++)
			{
				listBoxSearches.Items.Add(((Search)searchData[i]).Name);
			}
			if(select < listBoxSearches.Items.Count) listBoxSearches.SelectedIndex = select;
			listBoxSearches.EndUpdate();
		}

		private void listBoxSearches_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Enables only the actions that fit the position: the first item cannot move up and
			// the last cannot move down, while with three items and index 1 selected all four
			// buttons are on. A single item falls into the first branch, which leaves both move
			// buttons off.
			if(listBoxSearches.SelectedIndex != -1)
			{
				if(listBoxSearches.SelectedIndex == 0)
				{
					this.buttonMoveUp.Enabled = false;
					if(listBoxSearches.Items.Count > 1) {this.buttonMoveDown.Enabled = true;}
					else {this.buttonMoveDown.Enabled = false;}
					this.buttonEdit.Enabled = true;
					this.buttonDelete.Enabled = true;
				}
				else if(listBoxSearches.SelectedIndex == listBoxSearches.Items.Count - 1)
				{
					this.buttonMoveDown.Enabled = false;
					if(listBoxSearches.Items.Count > 1) {this.buttonMoveUp.Enabled = true;}
					else {this.buttonMoveUp.Enabled = false;}
					this.buttonEdit.Enabled = true;
					this.buttonDelete.Enabled = true;
				}
				else
				{
					this.buttonMoveUp.Enabled = true;
					this.buttonMoveDown.Enabled = true;
					this.buttonEdit.Enabled = true;
					this.buttonDelete.Enabled = true;
				}
			}
			else
			{
				this.buttonMoveUp.Enabled = false;
				this.buttonMoveDown.Enabled = false;
				this.buttonEdit.Enabled = false;
				this.buttonDelete.Enabled = false;
			}
		}

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			// Swaps the search with the one above and rebuilds the list with the moved search
			// still selected; for example, index 2 swaps with 1 and index 1 is then selected.
			int selectedIndex = listBoxSearches.SelectedIndex;
			if(selectedIndex > 0 && listBoxSearches.Items.Count > 1)
			{
				Search move = (Search)searchData[selectedIndex-1];
				searchData[selectedIndex-1] = searchData[selectedIndex];
				searchData[selectedIndex] = move;
				PopulateListBox(selectedIndex-1);
			}
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			// Mirror of Move Up: with index 1 of four selected, entries 1 and 2 swap and index 2
			// is then selected.
			int selectedIndex = listBoxSearches.SelectedIndex;
			if(selectedIndex != -1 && listBoxSearches.Items.Count > 1 && listBoxSearches.SelectedIndex != listBoxSearches.Items.Count -1)
			{
				Search move = (Search)searchData[selectedIndex+1];
				searchData[selectedIndex+1] = searchData[selectedIndex];
				searchData[selectedIndex] = move;
				PopulateListBox(selectedIndex+1);
			}
		}

		private void buttonNew_Click(object sender, System.EventArgs e)
		{
			// The new Search is added only if the dialog returns OK; otherwise it is dropped.
			Search search = new Search();
			using(SearcherEditForm editSearch = new SearcherEditForm())
			{
				editSearch.EditSearch = search;
				editSearch.Mode = SearcherEditFormMode.New;
				if(editSearch.ShowDialog() == DialogResult.OK)
				{
					// Appends to both lists instead of rebuilding, which keeps their indices
					// equal; selecting the new last item updates the buttons.
					this.searchData.Add(search);
					this.listBoxSearches.Items.Add(search.Name);
					listBoxSearches.SelectedIndex = listBoxSearches.Items.Count - 1;
				}
			}
		}

		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = this.listBoxSearches.SelectedIndex;
			if(selectedIndex != -1)
			{
				// The dialog receives the stored Search itself, so any edits it makes to that
				// object are already in searchData and only the list box needs rebuilding to show
				// a changed name.
				Search search = (Search) searchData[selectedIndex];
				using(SearcherEditForm editSearch = new SearcherEditForm())
				{
					editSearch.EditSearch = search;
					editSearch.Mode = SearcherEditFormMode.Edit;
					if(editSearch.ShowDialog() == DialogResult.OK)
					{
						PopulateListBox(selectedIndex);
					}
				}
			}
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = listBoxSearches.SelectedIndex;
			if(selectedIndex != -1)
			{
				Search search = (Search) searchData[selectedIndex];
				string message = "Are you sure you want to delete " + search.Name + "?";
				if(MessageBox.Show(message,"Searcher",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// searchData has already shrunk, but the list box still holds the old count,
					// which the branches below compare against.
					searchData.RemoveAt(selectedIndex);
					// Only item: it is removed directly, as there is nothing left to select.
					if(this.listBoxSearches.Items.Count == 1)
					{
						this.listBoxSearches.Items.RemoveAt(0);
					}
					else if(selectedIndex == this.listBoxSearches.Items.Count - 1)
					{
						// Deleting the last of several items selects the new last item; for
						// example, removing index 4 of five selects index 3.
						PopulateListBox(selectedIndex-1);
					}
					else
					{
						// Otherwise the same index is kept, and it now shows the search that
						// followed the deleted one.
						PopulateListBox(selectedIndex);
					}
				}
			}
		}
		protected override void OnClosed(EventArgs e)
		{
			// Runs on every close. ArrayList.ToArray with typeof(Search) builds a real Search[],
			// so the cast holds, and MiniMode and OpenNew are left unchanged.
			base.OnClosed (e);
			preferences.Searches = (Search[])searchData.ToArray(typeof(Search));
			preferences.AllowUpdates = this.checkBoxCheckForUpdate.Checked;
		}
	}
}
