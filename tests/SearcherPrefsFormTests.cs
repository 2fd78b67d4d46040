/*
 * Shows a searcher preferences form over three searches, finds its list and buttons by type and
 * caption, and checks that moving, cancelled edits, declined deletes and confirmed deletes keep
 * item order, selection and button enabling in step. It then checks that the prefs object ends
 * with no searches.
 */
using System.Linq;
using System.Windows.Forms;
using Belravan.Dashboard.Searcher;
using Xunit;

namespace Belravan.Dashboard.Searcher.Tests
{
    public class SearcherPrefsFormTests : HostTest
    {
        [Fact]
        public void MoveDeleteAndEdit_KeepTheSelectionAndButtonsInStep()
        {
            SearcherPrefs prefs = new SearcherPrefs(new[] { new Search("A"), new Search("B"), new Search("C") }, false, true, true);
            using (SearcherPrefsForm form = new SearcherPrefsForm())
            {
                form.Preferences = prefs;
                form.InitializeForm();
                form.Show();
                ListBox list = HostTest.Find<ListBox>(form);
                Button up = HostTest.Find<Button>(form, "Move Up"), down = HostTest.Find<Button>(form, "Move Down");
                Button edit = HostTest.Find<Button>(form, "Edit"), delete = HostTest.Find<Button>(form, "Delete");

                // The first item starts selected, so only Move Down is enabled.
                Assert.False(up.Enabled);
                Assert.True(down.Enabled);
                list.SelectedIndex = 2;
                Assert.True(up.Enabled);
                Assert.False(down.Enabled);
                // C at index 2 swaps with B, giving A, C, B, and the selection follows C to index
                // 1.
                up.PerformClick();
                Assert.Equal(new object[] { "A", "C", "B" }, list.Items.Cast<object>());
                Assert.Equal(1, list.SelectedIndex);

                // Answer fires the click and handles the modal dialog; a cancelled edit and a
                // declined delete must leave the order unchanged.
                HostTest.Answer(() => edit.PerformClick(), dialog => { HostTest.Find<TextBox>(dialog, "C").Text = "X"; HostTest.Click("Cancel")(dialog); });
                HostTest.Answer(() => delete.PerformClick(), HostTest.Click("No"));
                Assert.Equal(new object[] { "A", "C", "B" }, list.Items.Cast<object>());

                list.SelectedIndex = 2;
                // Deleting the last item, B at index 2, moves the selection to index 1.
                HostTest.Answer(() => delete.PerformClick(), HostTest.Click("Yes"));
                Assert.Equal(1, list.SelectedIndex);
                list.SelectedIndex = 0;
                HostTest.Answer(() => delete.PerformClick(), HostTest.Click("Yes"));
                Assert.Equal(new object[] { "C" }, list.Items.Cast<object>());
                Assert.Equal(0, list.SelectedIndex);
                // Only one item is left, so neither move button is enabled.
                Assert.False(up.Enabled || down.Enabled);
                HostTest.Answer(() => delete.PerformClick(), HostTest.Click("Yes"));
                Assert.Empty(list.Items);
                Assert.False(edit.Enabled || delete.Enabled);
                form.Close();
            }

            // The deletions made through the form show up in prefs once it is disposed.
            Assert.Empty(prefs.Searches);
        }
    }
}
