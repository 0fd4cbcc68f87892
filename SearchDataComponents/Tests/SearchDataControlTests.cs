/*
 * Tests the SearchDataControl grid, whose row 0 is a filter row above the data rows. Grid creates
 * and shows a control over a table, and Dgv fetches its grid. Visible lists the codes of the data
 * rows left visible, and Filter types into a filter cell, makes it current and runs Search. The
 * tests cover loading from arrays and tables, keeping typed filters across a reload, and filters
 * joined with AND while checked rows stay visible. They also cover reading the selection in multi-
 * and single-select mode, saving and restoring column layout through an XML context, and Collapse
 * settling the typed value.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SearchData.Tests
{
    public class SearchDataControlTests
    {
        static SearchDataControl Grid(out Form form, DataTable table, bool multiselect)
        {
            SearchDataControl control = new SearchDataControl("test");
            form = Ui.Show(control);
            control.Init(table, null, multiselect, "", "", "");
            return control;
        }

        static DataGridView Dgv(SearchDataControl control)
        {
            return Ui.Get<DataGridView>(control, "dgv");
        }

        /// <summary>
        /// The codes of the visible data rows.
        /// </summary>
        static string[] Visible(SearchDataControl control)
        {
            // Index 0 is skipped because it is the filter row, not data.
            return Dgv(control).Rows.Cast<DataGridViewRow>().Where(r => r.Index > 0 && r.Visible).Select(r => r.Cells["code"].Value.ToString()).ToArray();
        }

        static void Filter(SearchDataControl control, string column, string text)
        {
            DataGridView dgv = Dgv(control);
            dgv.Rows[0].Cells[column].Value = text;
            // Search reads the values now in row 0; the cell is made current so that later calls
            // acting on the current cell find this filter cell.
            dgv.CurrentCell = dgv.Rows[0].Cells[column];
            control.Search();
        }

        [Fact]
        public void InitFromArraysPutsTheFilterRowOverTheData()
        {
            SearchDataControl control = new SearchDataControl("test");
            using (Ui.Show(control))
            {
                control.Init(new[] { "code", "name" }, new[] { new object[] { "L1", "A" }, new object[] { "L2", "B" } }, null, true, "tip", "", "");
                DataGridView dgv = Dgv(control);
                // One column more than the two data columns: with multiselect on, column 0 is the
                // check box column.
                Assert.Equal(3, dgv.Columns.Count);
                // Three rows: the filter row plus the two data rows.
                Assert.Equal(3, dgv.Rows.Count);
                // Tag -1 marks the filter row, and the tooltip is set on its first data column.
                Assert.Equal(-1, dgv.Rows[0].Tag);
                Assert.Equal("tip", dgv.Rows[0].Cells[1].ToolTipText);
                Assert.Equal("B", dgv.Rows[2].Cells["name"].Value);

                // Init again with the same names, and with one column, which then fills the width.
                control.Init(new[] { "code" }, new[] { new object[] { "L1" } }, null, true, "tip", "", "");
                // A second Init with the same column names must not add duplicates, so only the
                // check column and "code" remain.
                control.Init(new[] { "code" }, new[] { new object[] { "L1" } }, null, true, "tip", "", "");
                Assert.Equal(2, dgv.Columns.Count);
                // A single data column fills the width, while the check column keeps its own size
                // mode.
                Assert.Equal(DataGridViewAutoSizeColumnMode.Fill, dgv.Columns["code"].AutoSizeMode);
                Assert.NotEqual(DataGridViewAutoSizeColumnMode.Fill, dgv.Columns[0].AutoSizeMode);
            }
        }

        [Fact]
        public void ReloadFromATableKeepsTheTypedFilter()
        {
            Form form;
            SearchDataControl control = Grid(out form, Ui.Suppliers(), false);
            using (form)
            {
                Dgv(control).Rows[0].Cells["name"].Value = "acme";
                DataTable more = Ui.Suppliers();
                more.Rows.Add("L500", "Acme Süd", "Ulm");
                // Reloading with a new table keeps the text typed in the filter row; the six rows
                // are the filter row and five suppliers.
                control.Init(more, "tip");
                Assert.Equal(6, Dgv(control).Rows.Count);
                Assert.Equal("acme", Dgv(control).Rows[0].Cells["name"].Value);
            }
            control = Grid(out form, Ui.Suppliers(), true);
            using (form)
            {
                control.Init(Ui.Suppliers(), "tip");
                // In multiselect mode column 0 is a check box column.
                Assert.IsType<DataGridViewCheckBoxColumn>(Dgv(control).Columns[0]);
                Assert.Equal(5, Dgv(control).Rows.Count);
                // Loaded rows start unchecked with a real false, so the cast to bool holds; row 4
                // is the last of the four suppliers.
                Assert.False((bool)Dgv(control).Rows[4].Cells[0].Value);
            }
        }

        [Fact]
        public void SearchJoinsColumnsWithAndAndKeepsCheckedRows()
        {
            Form form;
            SearchDataControl control = Grid(out form, Ui.Suppliers(), true);
            using (form)
            {
                // Outer spaces and case are ignored, so " ACME " matches L100 and L400.
                Filter(control, "name", " ACME ");
                Assert.Equal(new[] { "L100", "L400" }, Visible(control));
                // A second filter joins the first with AND, leaving only the Acme supplier in
                // Kiel.
                Filter(control, "location", "kiel");
                Assert.Equal(new[] { "L400" }, Visible(control));

                // Grid row 2 is supplier L200; once checked, it stays visible although it fails
                // the filters.
                Dgv(control).Rows[2].Cells[0].Value = true;
                control.Search();
                Assert.Equal(new[] { "L200", "L400" }, Visible(control));

                // ClearEdit empties only the current filter cell, "location", which Filter made
                // current. The name filter still applies, so L100 returns next to the checked L200
                // and to L400.
                control.ClearEdit();
                Assert.Equal("", Dgv(control).Rows[0].Cells["location"].Value);
                Assert.Equal(new[] { "L100", "L200", "L400" }, Visible(control));
                // ClearData empties the whole filter row and shows all four suppliers, while row 2
                // stays checked.
                control.ClearData();
                Assert.Equal(4, Visible(control).Length);

                // Cleared again with no current cell, unchecking the last checked row still tells
                // that nothing is selected any more.
                Dgv(control).CurrentCell = null;
                control.ClearData();
                bool? selected = null;
                // SelectedChanged reports whether any row is still checked.
                control.SelectedChanged += delegate (bool s) { selected = s; };
                Dgv(control).Rows[2].Cells[0].Value = false;
                Assert.False(selected);
            }
        }

        [Fact]
        public void GetSelectedValuesFollowsTheMode()
        {
            Form form;
            SearchDataControl multi = Grid(out form, Ui.Suppliers(), true);
            using (form)
            {
                Dgv(multi).Rows[2].Cells[0].Value = true;
                Dictionary<string, object> picked = multi.GetSelectedValues().Single();
                // The keys follow the data columns in order; the check box column is not among
                // them.
                Assert.Equal(new[] { "code", "name", "location" }, picked.Keys.ToArray());
                Assert.Equal("L200", picked["code"]);
            }
            SearchDataControl single = Grid(out form, Ui.Suppliers(), false);
            using (form)
            {
                Dgv(single).ClearSelection();
                Dgv(single).Rows[0].Selected = true;
                // Row 0 is the filter row, so selecting it yields no values.
                Assert.Empty(single.GetSelectedValues());
                Dgv(single).Rows[3].Selected = true;
                Assert.Equal("L300", single.GetSelectedValues().Single()["code"]);
                single.AutoExpand = true;
                single.SetValue("typed");
                // With AutoExpand on, the value set by SetValue is returned under an empty key
                // instead of the selected row's values.
                Assert.Equal("typed", single.GetSelectedValues().Single()[""]);
            }
        }

        [Fact]
        public void GetContextIsReadBackByInit()
        {
            Form form;
            SearchDataControl control = Grid(out form, Ui.Suppliers(), false);
            // The context element is created outside the first form, so it outlives that control
            // and feeds the second one.
            XmlDocument doc = new XmlDocument();
            XmlElement context = doc.CreateElement("context");
            using (form)
            {
                DataGridView dgv = Dgv(control);
                dgv.Columns["name"].Width = 210;
                dgv.Columns["location"].Visible = false;
                // Writes the changed width, the hidden column and each column's index under the
                // context element.
                control.GetContext(context);
            }
            control = new SearchDataControl("test");
            using (Ui.Show(control))
            {
                // A fresh control reads the saved layout back from the context in Init.
                control.Init(Ui.Suppliers(), context, false, "", "", "");
                DataGridView dgv = Dgv(control);
                Assert.Equal(210, dgv.Columns["name"].Width);
                Assert.False(dgv.Columns["location"].Visible);
                // Mono's grid does not keep a DisplayIndex that is set, so the order is not checked.
                Assert.Equal("2", context.SelectSingleNode("columns/column[@name='location']/@index").Value);
            }
        }

        [Fact]
        public void CollapseTakesTheChosenRowOrAMatchingTypedValue()
        {
            DataTable names = new DataTable();
            names.Columns.Add("name");
            foreach (string n in new[] { "Acme GmbH", "Acme Nord", "Kiel AG" })
            {
                names.Rows.Add(n);
            }
            Form form;
            SearchDataControl control = Grid(out form, names, false);
            using (form)
            {
                control.AutoExpand = true;
                DataGridView dgv = Dgv(control);
                // The arrays pair by index: a case-insensitive match is replaced by the row's own
                // spelling, and an unknown value is cleared.
                string[] typed = { "acme nord", "Unknown" };
                string[] kept = { "Acme Nord", "" };
                for (int i = 0; i < typed.Length; i++)
                {
                    Ui.Call(control, "Expand");
                    // Commits the typed cell and clears the selection, so Collapse has only the
                    // typed value to go on.
                    dgv.EndEdit();
                    dgv.ClearSelection();
                    dgv.Rows[0].Cells[0].Value = typed[i];
                    control.Collapse();
                    Assert.Equal(kept[i], dgv.Rows[0].Cells[0].Value);
                }
                Ui.Call(control, "Expand");
                // Grid row 3 is the third data row, "Kiel AG"; a selected row is taken over as the
                // value.
                dgv.Rows[3].Selected = true;
                control.Collapse();
                Assert.Equal("Kiel AG", dgv.Rows[0].Cells[0].Value);
            }
        }
    }
}
