/*
 * Tests the NewSearch control over the suppliers table with "name" as its search column. Typed
 * text filters the list by part of a name, ignoring case and matching special characters
 * literally. GetValue answers only for an exact name, and ClearTable returns the control to empty.
 */
using System.Linq;
using System.Windows.Forms;
using SearchDataComponents;
using Xunit;

namespace SearchData.Tests
{
    public class NewSearchTests
    {
        static string[] Listed(NewSearch ns)
        {
            DataGridView grid = Ui.Get<DataGridView>(ns, "dataGridViewData");
            // Reads the "name" cell of every listed row in the grid's order.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["name"].Value.ToString()).ToArray();
        }

        [Fact]
        public void TypingFiltersTheListOnTheSearchColumnIgnoringCase()
        {
            NewSearch ns = new NewSearch();
            using (Ui.Show(ns))
            {
                ns.SetTable(Ui.Suppliers(), "name");
                ns.SetValue("acme");
                Assert.Equal(new[] { "Acme GmbH", "Acme Nord" }, Listed(ns));
                ns.SetValue("o'n");
                // The quote in the typed text must not break the filter.
                Assert.Equal(new[] { "O'Neil Ltd" }, Listed(ns));
                // Wildcards and brackets are taken literally.
                ns.SetValue("50% [r");
                Assert.Equal(new[] { "Schmidt 50% [Rabatt]" }, Listed(ns));
                ns.SetValue("*");
                // No name holds a star, so the list is empty.
                Assert.Empty(Listed(ns));
                // Only the search column is shown in the list.
                DataGridView grid = Ui.Get<DataGridView>(ns, "dataGridViewData");
                Assert.Equal(new[] { "name" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name).ToArray());
            }
        }

        [Fact]
        public void GetValueAnswersOnlyForAWholeCellOfTheSearchColumn()
        {
            NewSearch ns = new NewSearch();
            using (Ui.Show(ns))
            {
                ns.SetTable(Ui.Suppliers(), "name");
                ns.SetValue("Acme Nord");
                Assert.Equal("Acme Nord", ns.GetValue());
                // Given a column, GetValue returns that column of the matched row: "Acme Nord" is
                // supplier L400.
                Assert.Equal("L400", ns.GetValue("code"));
                ns.SetValue("Acme");
                // "Acme" starts two names but equals none, so both calls answer with an empty
                // string.
                Assert.Equal("", ns.GetValue());
                Assert.Equal("", ns.GetValue("code"));
            }
        }

        [Fact]
        public void ClearTableEmptiesTheControl()
        {
            NewSearch ns = new NewSearch();
            using (Ui.Show(ns))
            {
                // A new control counts as empty before any table is set.
                Assert.True(ns.IsEmpty());
                ns.SetTable(Ui.Suppliers(), "name");
                Assert.False(ns.IsEmpty());
                ns.ClearTable();
                Assert.True(ns.IsEmpty());
            }
        }
    }
}
