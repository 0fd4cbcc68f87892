/*
 * Tests the NewEditData control over a suppliers table shown in a form. Edit builds the control
 * with an extra hidden "id" column and "name" as the unique column. The helpers read the grid's
 * codes, select a row and press a named button as a user would. The tests check that a search box
 * sits over each column, and that a new table replaces the boxes. They check that the boxes filter
 * together and match wildcard characters literally, and that keys can be blocked. They also check
 * that add, update and delete keep "name" unique and report their rows.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SearchDataComponents;
using Xunit;

namespace SearchData.Tests
{
    public class NewEditDataTests
    {
        /// <summary>
        /// The suppliers with a hidden "id" column, in a shown NewEditData whose unique column is
        /// "name".
        /// </summary>
        static NewEditData Edit(out Form form, out DataTable dt)
        {
            dt = Ui.Suppliers();
            // Added after the table is filled, so "id" is the last column and its cells hold no
            // value; SetTable below names it as the hidden column.
            dt.Columns.Add("id");
            NewEditData edit = new NewEditData();
            form = Ui.Show(edit);
            // One width per column in table order; the fourth belongs to "id".
            edit.SetTable(dt, "id", "name", "", "", new[] { 70, 150, 120, 40 });
            // Lets the shown form handle its pending messages, so the grid and boxes are laid out
            // before a test reads their positions.
            Application.DoEvents();
            return edit;
        }

        static string[] Shown(NewEditData edit)
        {
            DataGridView grid = Ui.Get<DataGridView>(edit, "dataGridViewData");
            // Rows is not a generic collection, hence the Cast; the codes come in the grid's row
            // order, which the filters narrow.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["code"].Value.ToString()).ToArray();
        }

        static void Select(NewEditData edit, int row)
        {
            DataGridView grid = Ui.Get<DataGridView>(edit, "dataGridViewData");
            // The current cell is set first, since moving it can change the selection; marking the
            // row afterwards leaves it selected.
            grid.CurrentCell = grid.Rows[row].Cells[0];
            grid.Rows[row].Selected = true;
        }

        static void Click(NewEditData edit, string button)
        {
            // PerformClick raises the button's Click as a press would, so a modal dialog opened by
            // the handler blocks until it is answered.
            Ui.Get<Button>(edit, button).PerformClick();
        }

        [Fact]
        public void SetTableHidesTheHiddenColumnAndPutsABoxOverEachColumn()
        {
            Form form; DataTable dt;
            NewEditData edit = Edit(out form, out dt);
            using (form)
            {
                DataGridView grid = Ui.Get<DataGridView>(edit, "dataGridViewData");
                Assert.False(grid.Columns["id"].Visible);
                int[] widths = edit.GetWidths();
                Panel[] panels = Ui.Get<Panel[]>(edit, "panels");
                Assert.Equal(4, panels.Length);
                // Four boxes, one per column including the hidden one, whose box is hidden with
                // it.
                Assert.False(panels[3].Visible);
                // The search boxes sit side by side over their columns.
                Assert.Equal(widths[0], panels[1].Left);
                // Worked example: if GetWidths returned the setup widths 70, 150 and 120, box 2
                // would start at 220 and be 119 wide, one pixel narrower than its column.
                Assert.Equal(widths[0] + widths[1], panels[2].Left);
                Assert.Equal(widths[2] - 1, panels[2].Width);
            }
        }

        [Fact]
        public void SetTableAgainReplacesTheBoxesAndNoTableClearsThem()
        {
            Form form; DataTable dt;
            NewEditData edit = Edit(out form, out dt);
            using (form)
            {
                Panel[] old = Ui.Get<Panel[]>(edit, "panels");
                DataTable more = Ui.Suppliers();
                more.Columns.Add("id");
                more.Columns.Add("zip");
                edit.SetTable(more, "id", "name", "", "", null);
                // Setting a table again disposes every box of the old one; the five new boxes
                // belong to "code", "name", "location", "id" and "zip".
                Assert.True(old.All(p => p.IsDisposed));
                Assert.Equal(5, edit.Controls.OfType<Panel>().Count());

                // Typing into a box of a cleared table, then a table again after no table.
                edit.ClearTable();
                // Must not fail although no table is set; the text is not carried into the next
                // table, as the full list below shows.
                Ui.Get<TextBox[]>(edit, "textBoxes")[1].Text = "acme";
                edit.SetTable(null, "", "", "", "", null);
                Assert.Empty(edit.Controls.OfType<Panel>());
                // No hidden column is named here, and null widths are accepted as in the reload
                // above.
                edit.SetTable(Ui.Suppliers(), "", "", "", "", null);
                Assert.True(Ui.Get<DataGridView>(edit, "dataGridViewData").Visible);
                Assert.Equal(new[] { "L100", "L200", "L300", "L400" }, Shown(edit));
            }
        }

        [Fact]
        public void SearchBoxesFilterWithAndAndTakeWildcardsLiterally()
        {
            Form form; DataTable dt;
            NewEditData edit = Edit(out form, out dt);
            using (form)
            {
                TextBox[] boxes = Ui.Get<TextBox[]>(edit, "textBoxes");
                boxes[1].Text = "acme";
                // Box 1 lies over "name": "acme" matches both Acme suppliers, ignoring case.
                Assert.Equal(new[] { "L100", "L400" }, Shown(edit));
                boxes[2].Text = "ber";
                // Box 2 lies over "location" and narrows the result further, because a row must
                // match every non-empty box.
                Assert.Equal(new[] { "L100" }, Shown(edit));
                boxes[2].Text = "";
                // The location box is emptied first, so only the name pattern decides the next
                // results.
                boxes[1].Text = "50%";
                // A percent sign, brackets and a star would be pattern characters in a filter
                // expression; here each must match itself, so only the name holding "50%" and
                // "[Rabatt]" remains and "*" matches nothing.
                Assert.Equal(new[] { "L300" }, Shown(edit));
                boxes[1].Text = "[rabatt]";
                Assert.Equal(new[] { "L300" }, Shown(edit));
                boxes[1].Text = "*";
                Assert.Empty(Shown(edit));
                boxes[1].Text = "o'neil";
                // The quote inside the text must not end the filter's string.
                Assert.Equal(new[] { "L200" }, Shown(edit));
            }
        }

        [Fact]
        public void NotAllowedCharactersAreNotTyped()
        {
            Form form; DataTable dt;
            NewEditData edit = Edit(out form, out dt);
            using (form)
            {
                // Characters listed here are refused when typed into the search boxes.
                edit.NotAllowed = "%*";
                TextBox box = Ui.Get<TextBox[]>(edit, "textBoxes")[1];
                KeyPressEventArgs percent = new KeyPressEventArgs('%');
                KeyPressEventArgs letter = new KeyPressEventArgs('a');
                Ui.Call(box, "OnKeyPress", percent);
                Ui.Call(box, "OnKeyPress", letter);
                // Handled set to true marks the key as consumed, so "%" never reaches the box; "a"
                // is not listed and passes.
                Assert.True(percent.Handled);
                Assert.False(letter.Handled);
            }
        }

        [Fact]
        public void AddAppendsARowAndRefusesADuplicateOfTheUniqueColumn()
        {
            Form form; DataTable dt;
            NewEditData edit = Edit(out form, out dt);
            using (form)
            {
                DataRow added = null;
                edit.RowAdded += delegate (DataRow r) { added = r; };
                string title = Ui.OnDialog(() => Click(edit, "buttonAdd"), Ui.Fill("L500", "Neu AG", "Bonn"));
                // The dialog's title joins the action and the table's name.
                Assert.Equal("Add - suppliers", title);
                Assert.Equal(5, dt.Rows.Count);
                Assert.Equal("Neu AG", added["name"]);
                // The new row's hidden "id" is set to "1" although the dialog never shows that
                // column.
                Assert.Equal("1", added["id"]);
                // RowsAdded collects the added rows in a table of its own, apart from the edited
                // table.
                Assert.Equal(1, edit.RowsAdded.Rows.Count);

                // The answer to the edit dialog, then the message box that refuses it.
                Ui.OnDialog(() => Ui.OnDialog(() => Click(edit, "buttonAdd"), Ui.Fill("L600", " acme gmbh ", "Köln")), f => f.Close());
                Assert.Equal(5, dt.Rows.Count);
            }
        }

        [Fact]
        public void UpdateKeepsTheRowsOwnUniqueValueButRefusesAnothers()
        {
            Form form; DataTable dt;
            NewEditData edit = Edit(out form, out dt);
            using (form)
            {
                Select(edit, 0);
                // Row 0 keeps its own name "Acme GmbH", which the unique check must not treat as a
                // duplicate of itself.
                Ui.OnDialog(() => Click(edit, "buttonUpd"), Ui.Fill("L101", "Acme GmbH", "Potsdam"));
                Assert.Equal("Potsdam", dt.Rows[0]["location"]);
                Assert.Equal(1, edit.RowsUpdated.Rows.Count);

                // "Acme Nord" already belongs to another supplier, so the message box refuses the
                // update and row 0 keeps its name.
                Ui.OnDialog(() => Ui.OnDialog(() => Click(edit, "buttonUpd"), Ui.Fill("L101", "Acme Nord", "Kiel")), f => f.Close());
                Assert.Equal("Acme GmbH", dt.Rows[0]["name"]);
                // No add happened in this test, so RowsAdded is still null rather than an empty
                // table.
                Assert.Null(edit.RowsAdded);
            }
        }

        [Fact]
        public void DeleteRecordsTheRowUnlessAcceptDeleteRefuses()
        {
            Form form; DataTable dt;
            NewEditData edit = Edit(out form, out dt);
            using (form)
            {
                bool accept = false;
                // The handler is asked on each delete, and its answer decides whether the row
                // goes.
                edit.AcceptDelete += () => accept;
                Select(edit, 1);
                Click(edit, "buttonDel");
                // When the delete is refused, the table keeps all four rows and RowsDeleted stays
                // empty rather than null.
                Assert.Equal(4, dt.Rows.Count);
                Assert.Empty(edit.RowsDeleted);

                accept = true;
                Click(edit, "buttonDel");
                Assert.Equal(3, dt.Rows.Count);
                // Each deleted row is recorded as key and value pairs of its columns; grid row 1
                // is supplier L200.
                Assert.Contains(edit.RowsDeleted.Single(), p => p.Key == "code" && p.Value == "L200");
            }
        }
    }
}
