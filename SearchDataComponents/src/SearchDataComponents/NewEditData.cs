/*
 * Shows a DataTable in a grid with a row of filter text boxes above it, and lets the user add,
 * edit and delete rows through a modal dialog. SetTable binds the table through a BindingSource,
 * builds one panel per column holding a text box and a search icon, and lines the panels up with
 * the grid's column widths. Typing in any box rebuilds the BindingSource filter. Add, edit and
 * delete go through EditRow and the unique-column check, raise RowAdded or RowDeleted, and leave
 * their results for the caller in RowsAdded, RowsUpdated and RowsDeleted. The hidden column name,
 * the unique column name and the panel arrays are set by SetTable and read by filtering, layout
 * and editing, so SetTable has to run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SearchDataComponents
{
    public class NewEditData : UserControl
    {
        private DataGridView dataGridViewData;
        private Button buttonUpd;
        private Button buttonAdd;
        /// <summary>
        /// labelFont and textBoxFont supply the fonts that the dialog labels and all created text
        /// boxes copy.
        /// </summary>
        private Label labelFont;
        private TextBox textBoxFont;
        private Button buttonDel;

        /// <summary>
        /// Sits between the table and the grid. Its Filter carries the search text, and its Current
        /// is the row that Update and delete act on.
        /// </summary>
        private BindingSource bs = new BindingSource();
        /// <summary>
        /// Name of the column kept out of search, editing and layout. Its grid column is hidden,
        /// and each new row gets "1" in it. Empty means there is no such column.
        /// </summary>
        private string column = "";
        /// <summary>
        /// Name of the column whose values must differ, compared trimmed and case-insensitively, on
        /// add and on update. Empty turns the check off.
        /// </summary>
        private string unique = "";

        /// <summary>
        /// These arrays are indexed by the table's column position, so index c matches
        /// dt.Columns[c] and grid column c.
        /// </summary>
        private TextBox[] textBoxes = null;
        private PictureBox[] pictBoxes = null;
        private Panel[] panels = null;
        /// <summary>
        /// Caption for the edit dialog. When it is empty, the table's TableName is used instead.
        /// </summary>
        private string name = "";

        /// <summary>
        /// Characters the filter boxes refuse when typed. Empty allows every character.
        /// </summary>
        private string notAllowed = "";
        public string NotAllowed
        {
            set { notAllowed = value; }
        }
        /// <summary>
        /// While true, grid width changes do not lay out the panels again. SetTable sets it while
        /// it tears the panels down and rebuilds them.
        /// </summary>
        private bool maskEvents = true;
        private bool maskAdd = true;

        public NewEditData()
        {
            InitializeComponent();

            dataGridViewData.DataSource = bs;
            bs.ListChanged += new ListChangedEventHandler(bs_ListChanged);
        }

        /// <summary>
        /// Moving the position to a newly added item makes it bs.Current, so a row just added by
        /// buttonAdd_Click is the one that Update and delete then act on.
        /// </summary>
        void bs_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                bs.Position = e.NewIndex;
            }
        }
        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Mono's grid makes its columns when its DataSource is set, not when the BindingSource
        /// gets another list, so the grid is bound again.
        /// </summary>
        private void Rebind()
        {
            dataGridViewData.DataSource = null;
            dataGridViewData.DataSource = bs;
        }

        /// <summary>
        /// Disposes the bound table and hides the grid. The filter panels stay, and Filter then
        /// returns early because the source is null.
        /// </summary>
        public void ClearTable()
        {
            if (bs.DataSource != null)
            {
                DataTable dt0 = bs.DataSource as DataTable;
                bs.DataSource = null;
                dt0.Dispose();
                dataGridViewData.Visible = false;
            }
        }

        /// <summary>
        /// hidenColumn, unique and crtColumn must not be null, since their Length is read.
        /// crtColumn and crtValue choose a row to select. widths, if given, sets the width of each
        /// of the first widths.Length columns.
        /// </summary>
        public void SetTable(DataTable dt, string hidenColumn, string unique, string crtColumn, string crtValue, int[] widths)
        {
            // Width events wait for the new panels; the old table's panels go.
            maskEvents = true;
            if (panels != null)
            {
                foreach (Panel p in panels)
                {
                    this.Controls.Remove(p);
                    p.Dispose();
                }
            }
            if (bs.DataSource != null)
            {
                DataTable dt0 = bs.DataSource as DataTable;
                bs.DataSource = null;
                dt0.Dispose();
            }

            if (dt == null)
            {
                ClearTable();
                return;
            }
            else
            {
                // Adds deleted rows to the row states that the default view, and so the grid,
                // shows. Turning off case sensitivity makes the LIKE filter in Filter match
                // regardless of case.
                dt.DefaultView.RowStateFilter |= DataViewRowState.Deleted;
                dt.CaseSensitive = false;
                bs.DataSource = dt;
                Rebind();
                dataGridViewData.Visible = true;
                // Moving the hidden column to the last display slot keeps it from sitting between
                // visible columns.
                if (hidenColumn.Length > 0)
                {
                    dataGridViewData.Columns[hidenColumn].DisplayIndex = dataGridViewData.Columns.Count - 1;
                }
                foreach (DataGridViewColumn c in dataGridViewData.Columns)
                {
                    if (c.DataPropertyName == hidenColumn)
                    {
                        c.Visible = false;
                    }
                    c.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    // Headers take the table's captions by reading the table column at the grid
                    // column's Index, so the grid columns are expected to be in table order.
                    c.HeaderText = dt.Columns[c.Index].Caption;
                }
                dataGridViewData.ClearSelection();
            }

            column = hidenColumn;
            textBoxes = new TextBox[dt.Columns.Count];
            pictBoxes = new PictureBox[dt.Columns.Count];
            panels = new Panel[dt.Columns.Count];
            // Each panel is 100 wide. Its text box starts at 3,3, and its icon is a square the
            // text box's height at the right. With a text box height of 20, the box is 76 wide and
            // the 20 by 20 icon sits at x 78. The anchors stretch the box and keep the icon at the
            // right when ArrangeTextBoxes resizes the panel.
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                TextBox t = new TextBox();
                t.Font = textBoxFont.Font;
                t.BorderStyle = BorderStyle.None;
                t.BackColor = SystemColors.Window;
                Panel h = new Panel();
                panels[c] = h;
                h.BackColor = SystemColors.Control;
                h.Size = new Size(100, t.Height);
                t.Location = new Point(3, 3);
                t.Size = new Size(96 - t.Height, t.Height);
                t.Tag = c;
                t.TextChanged += new EventHandler(t_TextChanged);
                t.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                t.KeyPress += new KeyPressEventHandler(t_KeyPress);
                h.Controls.Add(t);
                textBoxes[c] = t;
                PictureBox p = new PictureBox();
                p.SizeMode = PictureBoxSizeMode.Zoom;
                p.Image = Properties.Resources.Search1;
                p.BackColor = SystemColors.Window;
                p.Location = new Point(98 - t.Height, 3);
                p.Size = new Size(t.Height, t.Height);
                p.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                // The hidden column still gets a panel, so that the indices stay aligned, but that
                // panel is not shown.
                h.Visible = dt.Columns[c].ColumnName != hidenColumn;
                h.Controls.Add(p);
                pictBoxes[c] = p;
                this.Controls.Add(h);
                if (widths != null && widths.Length > c)
                {
                    // An error from a bad width is swallowed, so one bad saved width does not stop
                    // the remaining columns.
                    try { dataGridViewData.Columns[c].Width = widths[c]; }
                    catch { }
                }
            }
            // Width-change handling is switched on only now, because setting widths above raises
            // ColumnWidthChanged while the panels are still being built. It is on before the
            // grid is moved, as Mono then fills the columns' widths anew.
            maskEvents = false;
            ArrangeTextBoxes();

            // Accepting here marks the loaded rows as unchanged, so RowsAdded and RowsUpdated
            // report only what is done through this control afterwards.
            dt.AcceptChanges();

            this.unique = unique;
            // Selects the first row whose crtColumn text equals crtValue exactly. CurrentCell is
            // set on each visible column in turn, so it ends on the last visible one. Without both
            // values, the grid starts with nothing selected.
            if (crtColumn.Length > 0 && crtValue.Length > 0)
            {
                foreach (DataGridViewRow r in dataGridViewData.Rows)
                {
                    if (r.Cells[crtColumn].Value.ToString() == crtValue)
                    {
                        r.Selected = true;
                        foreach (DataGridViewColumn c in dataGridViewData.Columns)
                        {
                            if (c.Visible)
                            {
                                dataGridViewData.CurrentCell = r.Cells[c.Name];
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                if (dataGridViewData.RowCount > 0)
                {
                    dataGridViewData.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Widths come back in grid column order, the same order that SetTable's widths argument
        /// takes, so a caller can save them and restore them.
        /// </summary>
        public int[] GetWidths()
        {
            int[] a = new int[dataGridViewData.Columns.Count];
            for (int c = 0; c < dataGridViewData.Columns.Count; c++)
            {
                a[c] = dataGridViewData.Columns[c].Width;
            }

            return a;
        }

        /// <summary>
        /// Marking the key as handled keeps the character out of the box, so the filter never sees
        /// it.
        /// </summary>
        void t_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (notAllowed.Length > 0)
            {
                if (notAllowed.IndexOf(e.KeyChar) >= 0)
                {
                    e.Handled = true;
                }
            }
        }

        void t_TextChanged(object sender, EventArgs e)
        {
            Filter();
        }

        /// <summary>
        /// Bracketing makes [, ], * and % literal in a DataView LIKE pattern, and doubling the
        /// quote keeps it inside the quoted literal. For example, 50%'s becomes 50[%]''s.
        /// </summary>
        internal static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '[':
                    case ']':
                    case '*':
                    case '%':
                        sb.Append('[').Append(ch).Append(']');
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds one LIKE '%text%' clause for each non-hidden column whose trimmed text is not
        /// empty, and joins them with AND. For boxes holding ab and x in columns A and B the filter
        /// is [A] LIKE '%ab%' AND [B] LIKE '%x%'. With no text, the filter is cleared and all rows
        /// show.
        /// </summary>
        private void Filter()
        {
            string f = "";
            DataTable dt = bs.DataSource as DataTable;
            // After ClearTable the boxes stay, with no table to filter.
            if (dt == null)
            {
                return;
            }
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                if (dt.Columns[c].ColumnName == column)
                {
                    continue;
                }
                string str = textBoxes[c].Text.Trim();
                if (str.Length == 0)
                {
                    continue;
                }
                if (f.Length > 0)
                {
                    f += " AND ";
                }
                // The column name is bracketed so that names containing spaces work in the
                // expression.
                f += "[" + dt.Columns[c].ColumnName + "] LIKE '%" + EscapeLikeValue(str) + "%'";
            }
            if (f.Length == 0)
            {
                bs.Filter = null;
            }
            else
            {
                bs.Filter = f;
            }
            // Assigning the grid's DataSource again rebinds it, which matters after the check
            // below has set it to null.
            dataGridViewData.DataSource = bs;
            // With at most one searchable column, each grid row's cell at table index c is checked
            // case-insensitively for the typed text. If any row lacks it, the grid is unbound and
            // shows nothing until the next filter change rebinds it.
            int searchableColumns = 0;
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                if (dt.Columns[c].ColumnName == column)
                {
                    continue;
                }
                searchableColumns++;
            }
            if (searchableColumns < 2 && dataGridViewData.Rows.Count > 0)
            {
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    if (dt.Columns[c].ColumnName == column)
                    {
                        continue;
                    }
                    string str = textBoxes[c].Text.Trim();
                    if (str.Length == 0)
                    {
                        continue;
                    }
                    foreach (DataGridViewRow r in dataGridViewData.Rows)
                    {
                        string crt = r.Cells[c].Value.ToString();
                        if (crt.ToLower().IndexOf(str.ToLower()) < 0)
                        {
                            dataGridViewData.DataSource = null;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lays the panels side by side from x 0, each one pixel narrower than its grid column so
        /// that a gap shows. The hidden column, matched by grid column Name, takes no space. For
        /// widths 80 and 120, the panels go at x 0 with width 79 and at x 80 with width 119.
        /// </summary>
        private void ArrangeTextBoxes()
        {
            int x = 0;
            for (int c = 0; c < dataGridViewData.Columns.Count; c++)
            {
                DataGridViewColumn col = dataGridViewData.Columns[c];
                if (col.Name != column)
                {
                    int w = col.Width;
                    panels[c].Location = new Point(x, 0);
                    panels[c].Size = new Size(w - 1, panels[c].Size.Height);
                    x += w;
                }
            }
            if (panels.Length > 0)
            {
                // Then moves the grid's top to 2 pixels below the first panel's bottom, changing
                // its height by the same amount so that its bottom stays put. With the grid at Y
                // 30 and panels 20 high at Y 0, d is 10, so the grid moves to 22 and grows by 8.
                int d = dataGridViewData.Location.Y - panels[0].Height - panels[0].Location.Y;
                if (d != 2)
                {
                    dataGridViewData.Location = new Point(dataGridViewData.Location.X, dataGridViewData.Location.Y - d + 2);
                    dataGridViewData.Size = new Size(dataGridViewData.Size.Width, dataGridViewData.Size.Height + d - 2);
                }
            }
        }

        /// <summary>
        /// Keeps the panels aligned when the user drags a column border.
        /// </summary>
        private void dataGridViewData_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (!maskEvents)
            {
                ArrangeTextBoxes();
            }
        }

        public delegate void RowAddedDelegate(DataRow r);
        /// <summary>
        /// Raised after the new row has been added to the table.
        /// </summary>
        public event RowAddedDelegate RowAdded;

        /// <summary>
        /// Collects the non-hidden columns' names and captions in table order and shows an empty
        /// dialog. On OK it checks uniqueness and then fills the row. st holds the dialog values in
        /// that same order, so n counts non-hidden columns to find the unique column's entry.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            DataTable dt = bs.DataSource as DataTable;
            List<string> columns = new List<string>();
            List<string> caps = new List<string>();
            List<string> values = new List<string>();
            DataRow r = dt.NewRow();
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                DataColumn c1 = dt.Columns[c];
                if (c1.ColumnName == column)
                {
                    continue;
                }
                // r stays detached until Rows.Add below, so these blanks touch no table data, and
                // Cancel leaves the table unchanged.
                r[c] = "";
                columns.Add(c1.ColumnName);
                caps.Add(c1.Caption);
                values.Add("");
            }
            string[] st = EditRow(null, columns.ToArray(), values.ToArray(), caps.ToArray(), name.Length > 0 ? name : dt.TableName, false);
            if (st != null)
            {
                if (unique.Length > 0)
                {
                    int n = 0;
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        DataColumn c1 = dt.Columns[c];
                        if (c1.ColumnName == column)
                        {
                            continue;
                        }
                        if (c1.ColumnName == unique)
                        {
                            foreach (DataRow r1 in dt.Rows)
                            {
                                string str = r1[c].ToString();

                                // Matching ignores surrounding spaces and case. With Abc stored,
                                // entering " abc" shows the message and the add is abandoned.
                                if (str.Trim().ToLower() == st[n].Trim().ToLower())
                                {
                                    MessageBox.Show("Column " + unique + " : the value should be unique");
                                    return;
                                }
                            }
                            break;

                        }
                        n++;
                    }
                }
                r.BeginEdit();
                int n2 = 0;
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    DataColumn c1 = dt.Columns[c];
                    if (c1.ColumnName == column)
                    {
                        // The hidden column of every added row gets the string "1".
                        r[c] = "1";
                    }
                    else
                    {
                        r[c] = st[n2];
                        n2++;
                    }
                }
                r.EndEdit();

                // Adding raises ListChanged, which moves bs to the new row, and the grid's
                // RowsAdded, which makes that row's first visible cell current.
                dt.Rows.Add(r);
                if (RowAdded != null)
                {
                    RowAdded(r);
                }
            }
        }

        /// <summary>
        /// Shows a modal dialog with one caption label and one text box per column, stacked from y
        /// 24 in steps of one and a half text box heights (30 for a height of 20). On OK it writes
        /// the boxes' text into values and returns that array. Cancel or closing the dialog returns
        /// null. The using block disposes the form and its controls.
        /// </summary>
        private string[] EditRow(DataRow r, string[] columns, string[] values, string[] caps, string name, bool update)
        {
            using (Form form = new Form())
            {
                form.Font = this.Font;
                TextBox[] tbs = new TextBox[columns.Length];
                form.Text = (update ? Properties.Resources.update : Properties.Resources.append) + " - " + name;
                int n = 24;
                for (int c = 0; c < columns.Length; c++)
                {
                    Label l = new Label();
                    l.Font = labelFont.Font;
                    l.Text = caps[c] + ":";
                    l.Location = new Point(24, n);
                    l.AutoSize = true;
                    form.Controls.Add(l);
                    TextBox t = new TextBox();
                    t.Font = textBoxFont.Font;
                    t.Location = new Point(140, n - 3);
                    t.Size = new Size(400, t.Height);
                    t.Text = values[c];
                    tbs[c] = t;
                    form.Controls.Add(t);

                    n += t.Height * 3 / 2;
                }
                n += 24;
                Button buttonOk = new Button();
                buttonOk.DialogResult = DialogResult.OK;
                buttonOk.Text = "OK";
                // OK sits 12 pixels left of the center of the 568-wide form less its side borders,
                // and Cancel sits 12 pixels right of it.
                buttonOk.Location = new Point((568 - 2 * SystemInformation.BorderSize.Width) / 2 - buttonOk.Width - 12, n);
                form.Controls.Add(buttonOk);

                Button buttonCancel = new Button();
                buttonCancel.DialogResult = DialogResult.Cancel;
                buttonCancel.Text = Properties.Resources.cancel;
                buttonCancel.Location = new Point((568 - 2 * SystemInformation.BorderSize.Width) / 2 + 12, n);
                form.Controls.Add(buttonCancel);

                // The height adds the bottom margin, a button height, the caption and the border
                // to the last y, so that the buttons fit.
                form.Size = new Size(568, n + 24 + buttonOk.Height + SystemInformation.CaptionHeight + SystemInformation.BorderSize.Height);
                form.ShowInTaskbar = false;
                form.ShowIcon = false;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    for (int c = 0; c < columns.Length; c++)
                    {
                        values[c] = tbs[c].Text;
                    }
                    return values;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the current cell to the first visible column of the first added row.
        /// </summary>
        private void dataGridViewData_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int c = 0; c < dataGridViewData.Columns.Count; c++)
            {
                if (dataGridViewData.Columns[c].Visible)
                {
                    dataGridViewData.CurrentCell = dataGridViewData.Rows[e.RowIndex].Cells[c];
                    return;
                }
            }

        }

        /// <summary>
        /// Rows edited since SetTable's AcceptChanges. GetChanges returns null when there are none.
        /// A row that was added and then edited counts as added.
        /// </summary>
        public DataTable RowsUpdated
        {
            get
            {
                DataTable dt = bs.DataSource as DataTable;
                return dt.GetChanges(DataRowState.Modified);
            }
        }
        public DataTable RowsAdded
        {
            get
            {
                DataTable dt = bs.DataSource as DataTable;
                return dt.GetChanges(DataRowState.Added);
            }
        }
        /// <summary>
        /// One entry is appended per delete. It holds every column's name and value as text, the
        /// hidden column included, in table order.
        /// </summary>
        private List<List<KeyValuePair<string, string>>> deletedRows = new List<List<KeyValuePair<string, string>>>();
        public List<List<KeyValuePair<string, string>>> RowsDeleted
        {
            get
            {
                return deletedRows;
            }
        }


        public delegate void SelectionChangedDelegate(SelectionChangedEventArgs e);
        public event SelectionChangedDelegate SelectionChanged;

        /// <summary>
        /// Reports the hidden column's value from the single selected row, so a host can act on
        /// that row. In any other case it reports empty strings.
        /// </summary>
        private void dataGridViewData_SelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                if (dataGridViewData.SelectedRows.Count == 1 && column.Length > 0)
                {
                    SelectionChanged(new SelectionChangedEventArgs(column, dataGridViewData.SelectedRows[0].Cells[column].Value.ToString()));
                }
                else
                {
                    SelectionChanged(new SelectionChangedEventArgs("", ""));
                }
            }
            // Update and Delete need a selected row, so they are enabled only while one is
            // selected.
            buttonUpd.Enabled = (dataGridViewData.SelectedRows.Count > 0);
            buttonDel.Enabled = (dataGridViewData.SelectedRows.Count > 0);
        }

        private void dataGridViewData_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // HitTest gives a negative row index on headers and on empty space, so only a
            // double-click on a row opens the editor.
            if (dataGridViewData.HitTest(e.X, e.Y).RowIndex >= 0)
            {
                Update();
            }
        }

        /// <summary>
        /// Edits the row at bs.Current. The dialog is filled with the row's current text, and
        /// uniqueness is checked against every other row. The non-hidden columns are then written
        /// back in order between BeginEdit and EndEdit, and the hidden column is left as it is.
        /// </summary>
        private void Update()
        {
            DataTable dt = bs.DataSource as DataTable;
            List<string> columns = new List<string>();
            List<string> caps = new List<string>();
            List<string> values = new List<string>();
            DataRow r = (bs.Current as DataRowView).Row;
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                DataColumn c1 = dt.Columns[c];
                if (c1.ColumnName == column)
                {
                    continue;
                }
                columns.Add(c1.ColumnName);
                caps.Add(c1.Caption);
                values.Add(r[c].ToString());
            }
            string[] st = EditRow(null, columns.ToArray(), values.ToArray(), caps.ToArray(), name.Length > 0 ? name : dt.TableName, true);
            if (st != null)
            {
                if (unique.Length > 0)
                {
                    int n = 0;
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        DataColumn c1 = dt.Columns[c];
                        if (c1.ColumnName == column)
                        {
                            continue;
                        }
                        if (c1.ColumnName == unique)
                        {
                            foreach (DataRow r1 in dt.Rows)
                            {
                                if (r1 == r)
                                {
                                    continue;
                                }
                                string str = r1[c].ToString();

                                if (str.Trim().ToLower() == st[n].Trim().ToLower())
                                {
                                    // Each % in the resource text is replaced by the unique
                                    // column's name.
                                    MessageBox.Show("Column " + Properties.Resources.unique.Replace("%",unique) + " : the value should be unique");
                                    return;
                                }
                            }
                            break;

                        }
                        n++;
                    }
                }
                r.BeginEdit();
                int n2 = 0;
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    DataColumn c1 = dt.Columns[c];
                    if (c1.ColumnName == column)
                    {
                        continue;
                    }
                    r[c] = st[n2];
                    n2++;
                }
                r.EndEdit();
            }
        }

        private void buttonUpd_Click(object sender, EventArgs e)
        {
            Update();
        }

        public delegate void RowDeletedDelegate(DataRow r);
        public event RowDeletedDelegate RowDeleted;

        public delegate bool AcceptDeleteDelegate();
        public event AcceptDeleteDelegate AcceptDelete;

        /// <summary>
        /// A handler on AcceptDelete can return false to cancel. RowDeleted runs before removal, so
        /// handlers still see the row in its table. The row's values are copied into RowsDeleted
        /// before Remove takes the row out.
        /// </summary>
        private void buttonDel_Click(object sender, EventArgs e)
        {
            if (AcceptDelete != null)
            {
                if (AcceptDelete() == false)
                {
                    return;
                }
            }
            DataTable dt = bs.DataSource as DataTable;
            DataRow r = (bs.Current as DataRowView).Row;
            if (RowDeleted != null)
            {
                RowDeleted(r);
            }
            List<KeyValuePair<string, string>> a = new List<KeyValuePair<string, string>>();
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                DataColumn c1 = dt.Columns[c];
                a.Add(new KeyValuePair<string, string>(c1.ColumnName, r[c].ToString()));
            }
            deletedRows.Add(a);
            dt.Rows.Remove(r);
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid edits only in code, allows no new or deleted rows and selects one whole row at
        /// a time. Changes therefore come only through the buttons and the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewEditData));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridViewData = new DataGridView();
            this.buttonUpd = new Button();
            this.buttonAdd = new Button();
            this.labelFont = new Label();
            this.textBoxFont = new TextBox();
            this.buttonDel = new Button();
            ((ISupportInitialize)(this.dataGridViewData)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewData
            // 
            resources.ApplyResources(this.dataGridViewData, "dataGridViewData");
            this.dataGridViewData.AllowUserToAddRows = false;
            this.dataGridViewData.AllowUserToDeleteRows = false;
            this.dataGridViewData.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(224, 224, 224);
            this.dataGridViewData.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewData.BackgroundColor = SystemColors.Window;
            this.dataGridViewData.CausesValidation = false;
            this.dataGridViewData.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.dataGridViewData.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewData.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewData.GridColor = SystemColors.Window;
            this.dataGridViewData.MultiSelect = false;
            this.dataGridViewData.Name = "dataGridViewData";
            this.dataGridViewData.RowHeadersVisible = false;
            this.dataGridViewData.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewData.ShowCellErrors = false;
            this.dataGridViewData.ShowEditingIcon = false;
            this.dataGridViewData.ShowRowErrors = false;
            this.dataGridViewData.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.dataGridViewData_ColumnWidthChanged);
            this.dataGridViewData.RowsAdded += new DataGridViewRowsAddedEventHandler(this.dataGridViewData_RowsAdded);
            this.dataGridViewData.SelectionChanged += new EventHandler(this.dataGridViewData_SelectionChanged);
            this.dataGridViewData.MouseDoubleClick += new MouseEventHandler(this.dataGridViewData_MouseDoubleClick);
            // 
            // buttonUpd
            // 
            resources.ApplyResources(this.buttonUpd, "buttonUpd");
            this.buttonUpd.Name = "buttonUpd";
            this.buttonUpd.UseVisualStyleBackColor = true;
            this.buttonUpd.Click += new EventHandler(this.buttonUpd_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            // 
            // labelFont
            // 
            resources.ApplyResources(this.labelFont, "labelFont");
            this.labelFont.Name = "labelFont";
            // 
            // textBoxFont
            // 
            resources.ApplyResources(this.textBoxFont, "textBoxFont");
            this.textBoxFont.Name = "textBoxFont";
            // 
            // buttonDel
            // 
            resources.ApplyResources(this.buttonDel, "buttonDel");
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.UseVisualStyleBackColor = true;
            this.buttonDel.Click += new EventHandler(this.buttonDel_Click);
            // 
            // NewEditData
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.textBoxFont);
            this.Controls.Add(this.labelFont);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonUpd);
            this.Controls.Add(this.dataGridViewData);
            this.Name = "NewEditData";
            ((ISupportInitialize)(this.dataGridViewData)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
