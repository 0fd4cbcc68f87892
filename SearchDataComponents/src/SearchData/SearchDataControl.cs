/*
 * Turns a DataGridView into a filterable list whose first row is a frozen search row (Tag -1) and
 * whose other rows are read-only data rows tagged with their source index. Init fills the grid
 * from an array or a DataTable and can restore column order, width and visibility from the XML
 * that GetContext writes. Typing in a search cell starts a short timer whose tick calls Search,
 * which hides each data row whose text in some visible column does not contain that column's
 * criterion. In multiselect mode a frozen checkbox column comes first and checked rows stay
 * visible; in AutoExpand mode the control acts as a drop-down that Expand and Collapse resize,
 * with the chosen value kept in the first search cell. The inSearch, valueChanging and inWork
 * flags keep the grid's own events from re-entering these steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Drawing;

namespace SearchData
{
    public partial class SearchDataControl : UserControl
    {
        #region Fields
        /// <summary>
        /// One entry per data column, keyed by column name; the multiselect checkbox column has
        /// none. A duplicate column name makes Dictionary.Add throw ArgumentException during Init.
        /// </summary>
        private Dictionary<string, Column> cols = new Dictionary<string, Column>();
        /// <summary>
        /// Drawn by dgv_CellPainting as the separator line under the search row.
        /// </summary>
        private Pen gridPen = null;
        private bool multiselect = false;
        /// <summary>
        /// Written back into the first search cell when Escape closes an expanded AutoExpand list.
        /// </summary>
        private string crtValue = "";
        private string name = "";
        /// <summary>
        /// True between Expand and Collapse; Collapse settles the value only while this is set.
        /// </summary>
        private bool expanded = false;
        /// <summary>
        /// Drop-down mode: the first search cell holds the value and the rows below are the
        /// choices.
        /// </summary>
        private bool autoExpand = false;
        /// <summary>
        /// True while Search runs, so the text changes it causes in the editing control do not
        /// schedule another search.
        /// </summary>
        private bool inSearch = false;
        private ColumnsChangedDelegate columnsChangedHandler = null;
        /// <summary>
        /// While true, FireColumnChanged raises nothing, so building and restoring columns in Init
        /// does not report ColumnsChanged.
        /// </summary>
        private bool maskColumnsChanged = false;
        private ExpandedDelegate expandedHandler = null;
        private SelectedChangedDelegate selectedChangedHandler = null;
        /// <summary>
        /// Set by c_TextChanged and cleared after the timed search, so dgv_EditingControlShowing
        /// can tell the editor reopened because of typing.
        /// </summary>
        private bool valueChanging = false;
        private EditChangedDelegate editChangedHandler = null;
        /// <summary>
        /// Tracks whether a cell edit is open; it is only updated when EditChanged has subscribers.
        /// </summary>
        private bool editMode = false;
        /// <summary>
        /// Re-entrancy guard: Expand and Collapse do nothing while it is set, and Init(DataTable,
        /// string) sets it so no select-all timer starts during a refresh.
        /// </summary>
        private bool inWork = false;
        #endregion
        #region Constructors and Initializations
        public SearchDataControl(string name)
        {
            InitializeComponent();
            // The pen copies the grid colour once, so it must follow InitializeComponent; later
            // GridColor changes do not reach the separator line.
            this.gridPen = new Pen(this.dgv.GridColor);
            this.name = name;
        }
        /// <summary>
        /// A name that Init did not add is ignored without error.
        /// </summary>
        public void SetConstraints(string column, string[] constraints)
        {
            if (this.cols.ContainsKey(column))
            {
                this.cols[column].Constraints = constraints;
            }
        }

        /// <summary>
        /// Builds columns and rows from scratch. values[0] sets how many search cells there are, so
        /// values needs at least one row and each row should hold one value per column; every value
        /// is shown as its ToString() text. Each child of the columns element in contextXml must be
        /// an element with name, visible and width attributes, index being optional, as GetContext
        /// writes them.
        /// </summary>
        public void Init(string[] columns, object[][] values, XmlElement contextXml, bool multiselect, 
            string searchTooltipText, string clearSearchText, string clearAreaText)
        {
            // Mono's grid cannot clear the columns of a multiselect grid while a cell is current.
            this.dgv.CurrentCell = null;
            this.dgv.Columns.Clear();
            this.cols.Clear();
            // Adding columns and changing their width or order below would otherwise reach
            // ColumnsChanged through FireColumnChanged.
            this.maskColumnsChanged = true;
            this.multiselect = multiselect;
            if (clearSearchText.Length > 0)
            {
                this.clearAllSearchCriteriaToolStripMenuItem.Text = clearSearchText;
            }
            if (searchTooltipText.Length == 0)
            {
                searchTooltipText = "Search criteria";
            }
            if (clearAreaText.Length > 0)
            {
                this.clearSearchCriteriaToolStripMenuItem.Text = clearAreaText;
            }
            // The checkbox column is frozen, 24 px wide, not resizable and at index 0, so in
            // multiselect mode each data column's grid index is one higher than its position in
            // columns.
            if (multiselect)
            {
                DataGridViewCheckBoxColumn chk = new DataGridViewCheckBoxColumn();
                chk.Frozen = true;
                chk.Width = 24;
                chk.ReadOnly = false;
                chk.Resizable = DataGridViewTriState.False;
                this.dgv.Columns.Add(chk);
            }
            for (int i = 0; i < columns.Length; i++)
            {
                DataGridViewColumn col = new DataGridViewColumn();
                col.HeaderText = columns[i];
                col.Name = columns[i];
                col.SortMode = DataGridViewColumnSortMode.Automatic;
                // First column 80 px, the rest 160 px; a saved width from contextXml overrides
                // these.
                col.Width = (i == 0 ? 80 : 160);
                this.dgv.Columns.Add(col);
                cols.Add(columns[i], new Column());
            }
            // With a single data column the headers are hidden and that column fills the width; it
            // sits at index 1 behind the checkbox column in multiselect mode.
            if (columns.Length == 1)
            {
                this.dgv.ColumnHeadersVisible = false;
                this.dgv.Columns[multiselect ? 1 : 0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            if (contextXml != null)
            {
                XmlElement ec = contextXml["columns"];
                if (ec != null)
                {
                    foreach (XmlNode nd in ec.ChildNodes)
                    {
                        XmlElement xt = (XmlElement)nd;
                        foreach (DataGridViewColumn c in this.dgv.Columns)
                        {
                            // Columns are matched by header text ignoring case, and break stops at
                            // the first match.
                            if (c.HeaderText.ToLower() == xt.Attributes["name"].Value.ToLower())
                            {
                                XmlAttribute xa = xt.Attributes["index"];
                                if (xa != null)
                                {
                                    // Setting DisplayIndex shifts other columns along, so saved
                                    // positions are applied in the order the elements appear; a
                                    // non-numeric value makes int.Parse throw.
                                    c.DisplayIndex = int.Parse(xa.Value);
                                }
                                // Any value other than "no" leaves the column visible.
                                if(xt.Attributes["visible"].Value == "no")
                                {
                                    c.Visible = false;
                                }
                                c.Width = int.Parse(xt.Attributes["width"].Value);
                                break;
                            }
                        }
                    }
                }

            }
            // The search row: frozen, with an empty text cell and the tooltip per column; in
            // multiselect mode its checkbox holds false and dgv_CellPainting hides it.
            DataGridViewRow row1 = new DataGridViewRow();
            row1.Frozen = true;
            if (multiselect)
            {
                DataGridViewCheckBoxCell chk = new DataGridViewCheckBoxCell();
                chk.Value = false;
                row1.Cells.Add(chk);
            }
            foreach(object obj in values[0])
            {
                DataGridViewTextBoxCell c = new DataGridViewTextBoxCell();
                c.Value = "";
                row1.Cells.Add(c);
                c.ToolTipText = searchTooltipText;
            }
            // Tag -1 is how dgv_Sorted and dgv_SelectionChanged find the search row; data rows get
            // their index in values.
            row1.Tag = -1;
            ChangeColors(row1);
            this.dgv.Rows.Add(row1);
            for (int i = 0; i < values.Length; i++)
            {
                DataGridViewRow row = new DataGridViewRow();
                if (multiselect)
                {
                    DataGridViewCheckBoxCell chk = new DataGridViewCheckBoxCell();
                    chk.Value = false;
                    row.Cells.Add(chk);
                }
                foreach(object obj in values[i])
                {
                    DataGridViewTextBoxCell c = new DataGridViewTextBoxCell();
                    c.Value = obj.ToString();        
                    row.Cells.Add(c);
                }
                row.Tag = i;
                // Data rows are read-only, which is why dgv_CellMouseClick toggles their
                // checkboxes in code.
                row.ReadOnly = true;
                this.dgv.Rows.Add(row);
            }
            this.maskColumnsChanged = false;
        }
        /// <summary>
        /// Refreshes the data in the current mode: the existing search row, with its typed
        /// criteria, is kept and columns and data rows are rebuilt from table. multiselect is not
        /// changed, no XML layout is applied and ColumnsChanged is not masked.
        /// </summary>
        public void Init(DataTable table, string searchTooltipText)
        {
            // Keeps Expand and Collapse from acting and stops the select-all timer while the grid
            // is rebuilt.
            this.inWork = true;
            DataGridViewRow recRow = null;
            if (this.dgv.Columns.Count > 0)
            {
                if (this.dgv.Rows.Count > 0)
                {
                    // Kept by reference because clearing the columns also removes every row; it is
                    // re-added with its old cells, so table is expected to have the same columns
                    // as before.
                    recRow = this.dgv.Rows[0];
                }
            }
            // Mono's grid cannot clear the columns of a multiselect grid while a cell is current.
            this.dgv.CurrentCell = null;
            this.dgv.Columns.Clear();
            this.cols.Clear();
            // The checkbox column is cleared with the others, so multiselect adds it again.
            if (multiselect)
            {
                DataGridViewCheckBoxColumn chk = new DataGridViewCheckBoxColumn();
                chk.Frozen = true;
                chk.Width = 24;
                chk.ReadOnly = false;
                chk.Resizable = DataGridViewTriState.False;
                this.dgv.Columns.Add(chk);
            }
            for (int i = 0; i < table.Columns.Count; i++)
            {
                DataGridViewColumn col = new DataGridViewColumn();
                col.HeaderText = table.Columns[i].Caption;
                col.Name = table.Columns[i].ColumnName;
                col.SortMode = DataGridViewColumnSortMode.Automatic;
                col.Width = (i == 0 ? 80 : 160);
                this.dgv.Columns.Add(col);
                cols.Add(col.Name, new Column());
            }
            if (cols.Count == 1)
            {
                this.dgv.ColumnHeadersVisible = false;
                this.dgv.Columns[multiselect ? 1 : 0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            // A new search row is made only on the first fill; the tooltip is used as given,
            // without the default text the other overloads apply.
            if (recRow == null)
            {
                recRow = new DataGridViewRow();
                recRow.Frozen = true;
                if (multiselect)
                {
                    DataGridViewCheckBoxCell chk = new DataGridViewCheckBoxCell();
                    chk.Value = false;
                    recRow.Cells.Add(chk);
                }
                foreach (object obj in table.Columns)
                {
                    DataGridViewTextBoxCell c = new DataGridViewTextBoxCell();
                    c.Value = "";
                    recRow.Cells.Add(c);
                    c.ToolTipText = searchTooltipText;
               }
                recRow.Tag = -1;
                ChangeColors(recRow);
            }
            this.dgv.Rows.Add(recRow);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataGridViewRow row = new DataGridViewRow();
                if (multiselect)
                {
                    DataGridViewCheckBoxCell chk = new DataGridViewCheckBoxCell();
                    chk.Value = false;
                    row.Cells.Add(chk);
                }
                foreach (object obj in table.Rows[i].ItemArray)
                {
                    DataGridViewTextBoxCell c = new DataGridViewTextBoxCell();
                    c.Value = obj.ToString();
                    row.Cells.Add(c);
                }
                row.Tag = i;
                row.ReadOnly = true;
                this.dgv.Rows.Add(row);
            }
            // With AutoExpand and exactly one data row (Rows.Count 2 counting the search row),
            // that row is selected and its first value copied into the search cell as if picked,
            // and SelectedChanged(true) is raised.
            if (this.autoExpand)
            {
                if (dgv.Rows.Count == 2)
                {
                    this.dgv.Rows[1].Selected = true;
                    this.dgv.Rows[0].Cells[0].Value = this.dgv.Rows[1].Cells[0].Value;
                    if (this.selectedChangedHandler != null)
                    {
                        selectedChangedHandler(true);
                    }
                }
            }
            this.Enabled = true;
            this.inWork = false;
        }
        /// <summary>
        /// Same steps as the array overload, but each Caption becomes a header and each ColumnName
        /// the column name and cols key, so saved XML is matched against captions.
        /// </summary>
        public void Init(DataTable table, XmlElement contextXml, bool multiselect, string searchTooltipText, string clearSearchText, string clearAreaText)
        {
            // Mono's grid cannot clear the columns of a multiselect grid while a cell is current.
            this.dgv.CurrentCell = null;
            this.dgv.Columns.Clear();
            this.cols.Clear();
            this.maskColumnsChanged = true;
            this.multiselect = multiselect;
            if (clearSearchText.Length > 0)
            {
                this.clearAllSearchCriteriaToolStripMenuItem.Text = clearSearchText;
            }
            if (searchTooltipText.Length == 0)
            {
                searchTooltipText = "Search criteria";
            }
            if (clearAreaText.Length > 0)
            {
                this.clearSearchCriteriaToolStripMenuItem.Text = clearAreaText;
            }
            if (multiselect)
            {
                DataGridViewCheckBoxColumn chk = new DataGridViewCheckBoxColumn();
                chk.Frozen = true;
                chk.Width = 24;
                chk.ReadOnly = false;
                chk.Resizable = DataGridViewTriState.False;
                this.dgv.Columns.Add(chk);
            }
            for (int i = 0; i < table.Columns.Count; i++)
            {
                DataGridViewColumn col = new DataGridViewColumn();
                col.HeaderText = table.Columns[i].Caption;
                col.Name = table.Columns[i].ColumnName;
                col.SortMode = DataGridViewColumnSortMode.Automatic;
                col.Width = (i == 0 ? 80 : 160);
                this.dgv.Columns.Add(col);
                cols.Add(col.Name, new Column());
            }
            if (cols.Count == 1)
            {
                this.dgv.ColumnHeadersVisible = false;
                this.dgv.Columns[multiselect ? 1 : 0].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            if (contextXml != null)
            {
                XmlElement ec = contextXml["columns"];
                if (ec != null)
                {
                    foreach (XmlNode nd in ec.ChildNodes)
                    {
                        XmlElement xt = (XmlElement)nd;
                        foreach (DataGridViewColumn c in this.dgv.Columns)
                        {
                            if (c.HeaderText.ToLower() == xt.Attributes["name"].Value.ToLower())
                            {
                                XmlAttribute xa = xt.Attributes["index"];
                                if (xa != null)
                                {
                                    // A bad or out-of-range saved index is ignored here, while
                                    // missing visible or width attributes still throw below.
                                    try
                                    {
                                        c.DisplayIndex = int.Parse(xa.Value);
                                    }
                                    catch
                                    {
                                    }
                                }
                                if (xt.Attributes["visible"].Value == "no")
                                {
                                    c.Visible = false;
                                }
                                c.Width = int.Parse(xt.Attributes["width"].Value);
                                break;
                            }
                        }
                    }
                }

            }
            DataGridViewRow row1 = new DataGridViewRow();
            row1.Frozen = true;
            if (multiselect)
            {
                DataGridViewCheckBoxCell chk = new DataGridViewCheckBoxCell();
                chk.Value = false;
                row1.Cells.Add(chk);
            }
            foreach (DataColumn obj in table.Columns)
            {
                DataGridViewTextBoxCell c = new DataGridViewTextBoxCell();
                c.Value = "";
                row1.Cells.Add(c);
                c.ToolTipText = searchTooltipText;
            }
            row1.Tag = -1;
            ChangeColors(row1);
            this.dgv.Rows.Add(row1);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataGridViewRow row = new DataGridViewRow();
                if (multiselect)
                {
                    DataGridViewCheckBoxCell chk = new DataGridViewCheckBoxCell();
                    chk.Value = false;
                    row.Cells.Add(chk);
                }
                foreach (object obj in table.Rows[i].ItemArray)
                {
                    DataGridViewTextBoxCell c = new DataGridViewTextBoxCell();
                    c.Value = obj.ToString();
                    row.Cells.Add(c);
                }
                row.Tag = i;
                row.ReadOnly = true;
                this.dgv.Rows.Add(row);
            }
            this.maskColumnsChanged = false;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Turning it on shrinks the control to one row height minus 1 pixel, the collapsed
        /// drop-down size; turning it off leaves the height unchanged.
        /// </summary>
        public bool AutoExpand
        {
            get
            {
                return this.autoExpand;
            }
            set
            {
                this.autoExpand = value;
                if (this.autoExpand)
                {
                    // With no rows there is nothing to measure, so a temporary row, plus a
                    // temporary column if there are none, is added to read the row height and then
                    // removed. A row height of 22 gives a control height of 21.
                    if (this.dgv.Rows.Count == 0)
                    {
                        if (this.dgv.Columns.Count == 0)
                        {
                            this.dgv.Columns.Add("Temp", "Temp");
                            this.dgv.Rows.Add();
                            this.Height = this.dgv.Rows[0].Height - 1;
                            this.dgv.Rows.Clear();
                            this.dgv.Columns.Clear();
                        }
                        else
                        {
                            this.dgv.Rows.Add();
                            this.Height = this.dgv.Rows[0].Height - 1;
                            this.dgv.Rows.Clear();
                        }
                    }
                    else
                    {
                        this.Height = this.dgv.Rows[0].Height - 1;
                    }
                }
            }
        }
        /// <summary>
        /// Empties every search cell and the open editor, then runs Search so the filter is
        /// recomputed. CancelEdit comes first so pending editor text is not committed over the
        /// cleared cells. Search returns at once when no cell is current.
        /// </summary>
        public void ClearData()
        {
            if (this.dgv.Columns.Count > 0)
            {
                DataGridViewRow row = this.dgv.Rows[0];
                this.dgv.CancelEdit();
                // In multiselect mode column 0 is the checkbox, which keeps its false.
                for (int i = this.multiselect ? 1 : 0; i < this.dgv.Columns.Count; i++)
                {
                    row.Cells[i].Value = "";
                }
                if (this.dgv.EditingControl != null)
                {
                    ((DataGridViewTextBoxEditingControl)this.dgv.EditingControl).Text = "";
                }
                this.Search();
            }
        }
        /// <summary>
        /// Looks the column up by Name, which is the given column text for the array overload and
        /// ColumnName for the DataTable overloads; ColumnsChanged is not raised.
        /// </summary>
        public void SetColumnVisibility(string column, bool visible)
        {
            this.dgv.Columns[column].Visible = visible;
        }
        /// <summary>
        /// Sorting moves the search row among the data rows; this finds it by Tag -1 and puts it
        /// back at index 0. Every row is unfrozen first so the search row ends as the frozen row at
        /// the top, and it is selected and recoloured.
        /// </summary>
        private void dgv_Sorted(object sender, EventArgs e)
        {
            DataGridViewRow recRow = null;
            foreach (DataGridViewRow r in this.dgv.Rows)
            {
                if ((int)r.Tag == -1)
                {
                    recRow = r;
                    break;
                }
            }
            if (recRow != null)
            {
                foreach (DataGridViewRow r in this.dgv.Rows)
                {
                    r.Frozen = false;
                }
                this.dgv.Rows.Remove(recRow);
                this.dgv.Rows.Insert(0, recRow);
                recRow.Frozen = true;
                recRow.Selected = true;
                this.ChangeColors(recRow);
            }
        }

        /// <summary>
        /// Selection colours equal the normal ones, so the search row never looks highlighted;
        /// light yellow marks it in list mode, while AutoExpand gives it the grid's plain
        /// background.
        /// </summary>
        private void ChangeColors(DataGridViewRow r)
        {
            if (this.autoExpand)
            {
                r.DefaultCellStyle.BackColor = r.DefaultCellStyle.SelectionBackColor = this.dgv.DefaultCellStyle.BackColor;
            }
            else
            {
                r.DefaultCellStyle.BackColor = r.DefaultCellStyle.SelectionBackColor = Color.LightYellow;
            }
            r.DefaultCellStyle.ForeColor = r.DefaultCellStyle.SelectionForeColor = this.dgv.DefaultCellStyle.ForeColor;
        }

        /// <summary>
        /// Single-select only: SelectedChanged gets true when a data row is selected and false when
        /// nothing or the search row is. It is not raised in AutoExpand mode, where Collapse
        /// reports instead; multiselect reports from dgv_CellValueChanged.
        /// </summary>
        private void dgv_SelectionChanged(object sender, EventArgs e)
        {
            if (!this.multiselect)
            {
                bool sel = false;
                if (this.dgv.SelectedRows.Count > 0)
                {
                    if ((int)this.dgv.SelectedRows[0].Tag == -1)
                    {
                        this.ChangeColors(this.dgv.SelectedRows[0]);
                    }
                    else
                    {
                        sel = true;
                    }
                }
                if (this.selectedChangedHandler != null)
                {
                    if (!this.autoExpand)
                    {
                        this.selectedChangedHandler(sel);
                    }
                }
            }
        }

        /// <summary>
        /// The grid reuses its editing control, so each handler is removed before it is added to
        /// keep one subscription; removing one that is not attached does nothing. The cast holds
        /// for text box cells, and checkbox cells host no editing control.
        /// </summary>
        private void dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridViewTextBoxEditingControl c = (DataGridViewTextBoxEditingControl)e.Control;
            c.TextChanged -= new EventHandler(this.c_TextChanged);
            c.TextChanged += new EventHandler(this.c_TextChanged);
            c.KeyDown -= new KeyEventHandler(this.c_KeyDown);
            c.KeyDown += new KeyEventHandler(this.c_KeyDown);
            // Right-clicking inside an open search editor shows the clear menu too.
            this.dgv.EditingControl.ContextMenuStrip = this.contextMenuGrid;
            // When a search started by typing reopens the editor, a 100 ms timer carrying the
            // editor in Tag selects all of its text; inWork skips this during a refresh.
            if (this.valueChanging && !this.inWork)
            {
                System.Windows.Forms.Timer ts = new System.Windows.Forms.Timer();
                ts.Tag = c;
                ts.Interval = 100;
                ts.Tick += new EventHandler(ts_Tick);
                ts.Start();
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped and disposed before the text is selected.
        /// </summary>
        void ts_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer ts = sender as System.Windows.Forms.Timer;
            ts.Stop();
            DataGridViewTextBoxEditingControl c = (DataGridViewTextBoxEditingControl)ts.Tag;
            ts.Dispose();
            c.SelectAll();
        }

        /// <summary>
        /// Escape inside the editor of an AutoExpand control closes the list, restores crtValue and
        /// moves focus to the next tab stop; dgv_KeyDown does the same when the grid itself gets
        /// the key.
        /// </summary>
        private void c_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.autoExpand)
            {
                if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    this.Collapse();
                    this.dgv.Rows[0].Cells[0].Value = this.crtValue;
                    this.Parent.SelectNextControl(this, true, true, false, true);
                }

            }
        }

        /// <summary>
        /// A row stays visible only if, for every visible column with a non-empty criterion, its
        /// trimmed lowercase text contains the trimmed lowercase criterion. For example the
        /// criterion "ab" keeps "CAB" and hides "Xyz". Nothing happens when no cell is current.
        /// </summary>
        public void Search()
        {
            if (this.dgv.CurrentCell == null)
            {
                return;
            }
            this.inSearch = true;
            Cursor crs = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            // The edit is committed and its formatted text copied into the cell both before and
            // after clearing CurrentCell, so the typed text is the cell's Value when criteria are
            // read; crt is made current again at the end.
            this.dgv.EndEdit();
            this.dgv.CurrentCell.Value = this.dgv.CurrentCell.EditedFormattedValue;
            DataGridViewCell crt = this.dgv.CurrentCell;
            this.dgv.CurrentCell = null;
            crt.Value = crt.EditedFormattedValue;
            // One flag per data row; flag i belongs to grid row i + 1, since row 0 is the search
            // row.
            bool[] visible = new bool[this.dgv.Rows.Count - 1];
            for (int i = 0; i < visible.Length; i++)
            {
                visible[i] = true;
            }
            // In multiselect mode column 0 takes part: the search row's checkbox gives the
            // criterion "false", which each unchecked row's "False" contains, so that column hides
            // nothing.
            for (int c = 0; c < this.dgv.Columns.Count; c++)
            {
                DataGridViewRow row1 = this.dgv.Rows[0];
                if (this.dgv.Columns[c].Visible)
                {
                    DataGridViewCell cell = row1.Cells[c];
                    string src = "";
                    if (cell.IsInEditMode)
                    {
                        src = this.dgv.EditingControl.Text;
                    }
                    else
                    {
                        if (cell.Value == null)
                        {
                            src = "";
                        }
                        else
                        {
                            src = cell.Value.ToString();
                        }
                    }
                    src = src.Trim().ToLower();
                    if (src.Length > 0)
                    {
                        for (int j = 1; j < this.dgv.Rows.Count; j++)
                        {
                            if (this.multiselect)
                            {
                                // Checked rows skip filtering and so stay visible whatever the
                                // criteria.
                                if ((bool)this.dgv.Rows[j].Cells[0].Value)
                                {
                                    continue;
                                }
                            }
                            // Data cells hold the strings stored by Init.
                            string s = this.dgv.Rows[j].Cells[c].Value.ToString().Trim().ToLower();
                            if (s.IndexOf(src) < 0)
                            {
                                visible[j - 1] = false;
                            }
                        }
                    }
                }
            }
            // Rows are taken out, their Visible flags set while detached, and added back in the
            // same order, so the search row stays at index 0.
            DataGridViewRow[] rows = new DataGridViewRow[this.dgv.Rows.Count];
            for (int i = 0; i < this.dgv.Rows.Count; i++)
            {
                rows[i] = this.dgv.Rows[i];
            }
            this.dgv.Rows.Clear();
            for (int i = 1; i < rows.Length; i++)
            {
                rows[i].Visible = visible[i - 1];
            }
            this.dgv.Rows.AddRange(rows);
            // The current cell gets its editor back with the caret at the end of the text.
            this.dgv.CurrentCell = crt;
            this.dgv.BeginEdit(false);
            DataGridViewTextBoxEditingControl ctrl = (DataGridViewTextBoxEditingControl)this.dgv.EditingControl;
            if (ctrl != null)
            {
                ctrl.SelectionStart = ctrl.Text.Length;
                ctrl.SelectionLength = 0;
            }
            this.inSearch = false;
            this.Cursor = crs;
        }
        /// <summary>
        /// Each text change not caused by Search schedules a search 10 ms later on its own one-shot
        /// timer, so Search runs from the message loop rather than inside this handler.
        /// </summary>
        private void c_TextChanged(object sender, EventArgs e)
        {
            if (!inSearch)
            {
                this.valueChanging = true;
                System.Windows.Forms.Timer ts = new System.Windows.Forms.Timer();
                ts.Interval = 10;
                ts.Tick += new EventHandler(t_Tick);
                ts.Start();
            }
        }

        /// <summary>
        /// valueChanging is cleared only after Search has reopened the editor, so
        /// dgv_EditingControlShowing still sees it set.
        /// </summary>
        void t_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer ts = (System.Windows.Forms.Timer)sender;
            ts.Stop();
            ts.Dispose();
            this.Search();
            this.valueChanging = false;
        }

        private void dgv_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == 0 && e.ColumnIndex == 0 && this.multiselect)
            {
                e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
                e.Handled = true;
                return;
            }
            e.Paint(e.ClipBounds, e.PaintParts);
            if (e.RowIndex == 0)
            {
                e.Graphics.DrawLine(gridPen, e.CellBounds.Left, e.CellBounds.Bottom - 2,
                    e.CellBounds.Right, e.CellBounds.Bottom - 2);
            }
            e.Handled = true;
            return;
        }

        /// <summary>
        /// A right-click in the search row records its column in contextMenuGrid.Tag for ClearEdit
        /// and shows the menu at the cursor. A left-click on a data row's checkbox flips it in
        /// code, since read-only rows would not change it; the change then reaches
        /// dgv_CellValueChanged.
        /// </summary>
        private void dgv_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == 0)
            {
                if (e.Button == MouseButtons.Right)
                {
                    Debug.Print(e.ColumnIndex.ToString());
                    this.contextMenuGrid.Tag = e.ColumnIndex;
                    this.contextMenuGrid.Show(Cursor.Position);
                }
            }
            if (!(this.multiselect && e.Button == MouseButtons.Left && e.RowIndex > 0 && e.ColumnIndex == 0))
            {
                return;
            }
            DataGridViewCheckBoxCell ch = (DataGridViewCheckBoxCell)this.dgv.Rows[e.RowIndex].Cells[0];
            ch.Value = !(bool)ch.Value;
        }

        /// <summary>
        /// The column from a right-click menu, kept in Tag, wins over the current cell; with
        /// neither, nothing is cleared but Search still runs. The open editor is emptied only when
        /// the call did not come through the menu, and Tag is reset so a later call uses the
        /// current cell.
        /// </summary>
        public void ClearEdit()
        {
            int col = -1;
            if (this.dgv.CurrentCell != null)
            {
                col = this.dgv.CurrentCell.ColumnIndex;
                Debug.Print("a" + col.ToString());
            }
            if (this.contextMenuGrid.Tag != null)
            {
                col = (int)this.contextMenuGrid.Tag;
                Debug.Print("b" + col.ToString());
            }
            if (col >= 0)
            {
                Debug.Print("c" + col.ToString());
                this.dgv.Rows[0].Cells[col].Value = "";
                if (this.contextMenuGrid.Tag == null)
                {
                    if (this.dgv.EditingControl != null)
                    {
                        ((DataGridViewTextBoxEditingControl)this.dgv.EditingControl).Text = "";
                    }
                }
                this.dgv.EndEdit();
            }
            this.contextMenuGrid.Tag = null;
            this.Search();
        }

        private void clearSearchCriteriaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ClearEdit();
        }

        /// <summary>
        /// Returns an empty array when nothing is chosen. AutoExpand gives one dictionary holding
        /// the first search cell's value under key ""; multiselect gives one per checked data row
        /// keyed by column name, without the checkbox column; otherwise the selected data row, if
        /// any, with every column.
        /// </summary>
        public Dictionary<string, object>[] GetSelectedValues()
        {
            List<Dictionary<string, object>> l = new List<Dictionary<string, object>>();
            if (this.autoExpand)
            {
                if (this.dgv.Columns.Count > 0 && this.dgv.Rows.Count > 0)
                {
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    d.Add("", this.dgv.Rows[0].Cells[0].Value);
                    l.Add(d);
                }
            }
            else
            {
                if (this.multiselect)
                {
                    foreach (DataGridViewRow r1 in this.dgv.Rows)
                    {
                        if (r1.Index == 0)
                        {
                            continue;
                        }
                        if ((bool)r1.Cells[0].Value)
                        {
                            Dictionary<string, object> d = new Dictionary<string, object>();
                            for (int i = 1; i < this.dgv.Columns.Count; i++)
                            {
                                d.Add(this.dgv.Columns[i].Name, r1.Cells[i].Value);
                            }
                            l.Add(d);
                        }
                    }
                }
                else
                {
                    if (this.dgv.SelectedRows.Count > 0)
                    {
                        DataGridViewRow row = this.dgv.SelectedRows[0];
                        if (row.Index > 0)
                        {
                            Dictionary<string, object> d = new Dictionary<string, object>();
                            for (int i = 0; i < this.dgv.Columns.Count; i++)
                            {
                                d.Add(this.dgv.Columns[i].Name, row.Cells[i].Value);
                            }
                            l.Add(d);
                        }
                    }
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// Subscribers are kept in private delegate fields that the control checks for null and
        /// invokes directly.
        /// </summary>
        public event ColumnsChangedDelegate ColumnsChanged
        {
            add
            {
                this.columnsChangedHandler += value;
            }
            remove
            {
                this.columnsChangedHandler -= value;
            }
        }
        public delegate void ColumnsChangedDelegate();

        public event ExpandedDelegate Expanded
        {
            add
            {
                this.expandedHandler += value;
            }
            remove
            {
                this.expandedHandler -= value;
            }
        }
        /// <summary>
        /// Reports display order, width and chooser visibility changes, except while Init masks
        /// them.
        /// </summary>
        private void FireColumnChanged()
        {
            if (!this.maskColumnsChanged)
            {
                if (this.columnsChangedHandler != null)
                {
                    this.columnsChangedHandler();
                }
            }
        }
        public delegate void ExpandedDelegate(object sender);

        public event SelectedChangedDelegate SelectedChanged
        {
            add
            {
                this.selectedChangedHandler += value;
            }
            remove
            {
                this.selectedChangedHandler -= value;
            }
        }
        public delegate void SelectedChangedDelegate(bool selected);

        /// <summary>
        /// Rebuilt on each opening: one item per column, checked when visible, carrying its column
        /// in Tag for ItemClicked. In multiselect mode the column at display position 0, where Init
        /// places the checkbox column, is left out.
        /// </summary>
        private void contextMenuColumns_Opening(object sender, CancelEventArgs e)
        {
            this.contextMenuColumns.Items.Clear();
            foreach (DataGridViewColumn c in this.dgv.Columns)
            {
                if (this.multiselect && c.DisplayIndex == 0)
                {
                    continue;
                }
                ToolStripMenuItem m = new ToolStripMenuItem(c.HeaderText);
                m.Checked = c.Visible;
                m.Tag = c;
                this.contextMenuColumns.Items.Add(m);
            }
        }

        private void contextMenuColumns_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            DataGridViewColumn c = (DataGridViewColumn)e.ClickedItem.Tag;
            c.Visible = !c.Visible;
            this.FireColumnChanged();
        }

        private void dgv_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.contextMenuColumns.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Appends a columns element with one column element per column holding header text, yes or
        /// no visibility, width and display index, the format Init reads back. Multiselect skips
        /// display position 0 as the chooser does. xe must belong to a document, since its
        /// OwnerDocument creates the nodes.
        /// </summary>
        public void GetContext(XmlElement xe)
        {
            XmlElement colsElm = xe.OwnerDocument.CreateElement("columns");
            xe.AppendChild(colsElm);
            foreach (DataGridViewColumn c in this.dgv.Columns)
            {
                if (this.multiselect && c.DisplayIndex == 0)
                {
                    continue;
                }
                XmlElement colElm = xe.OwnerDocument.CreateElement("column");
                colsElm.AppendChild(colElm);
                XmlAttribute na = xe.OwnerDocument.CreateAttribute("name");
                na.Value = c.HeaderText;
                colElm.Attributes.Append(na);
                XmlAttribute va = xe.OwnerDocument.CreateAttribute("visible");
                va.Value = c.Visible ? "yes" : "no";
                colElm.Attributes.Append(va);
                XmlAttribute wa = xe.OwnerDocument.CreateAttribute("width");
                wa.Value = c.Width.ToString();
                colElm.Attributes.Append(wa);
                XmlAttribute ia = xe.OwnerDocument.CreateAttribute("index");
                ia.Value = c.DisplayIndex.ToString();
                colElm.Attributes.Append(ia);
            }
        }

        /// <summary>
        /// For multiselect checkbox changes: checking raises SelectedChanged(true), and unchecking
        /// raises false only when no row, the search row included, is still checked. Any exception
        /// here is swallowed.
        /// </summary>
        private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (this.multiselect && (this.selectedChangedHandler != null) && e.RowIndex > 0 && e.ColumnIndex == 0)
                {
                    DataGridViewCheckBoxCell chk = (DataGridViewCheckBoxCell)this.dgv.Rows[e.RowIndex].Cells[0];
                    if ((bool)chk.Value)
                    {
                        this.selectedChangedHandler(true);
                    }
                    else
                    {
                        foreach (DataGridViewRow r in this.dgv.Rows)
                        {
                            chk = (DataGridViewCheckBoxCell)r.Cells[0];
                            if ((bool)chk.Value)
                            {
                                return;
                            }
                        }
                        this.selectedChangedHandler(false);
                    }
                }
            }
            catch
            {
            }
        }

        public event EditChangedDelegate EditChanged
        {
            add
            {
                this.editChangedHandler += value;
            }
            remove
            {
                this.editChangedHandler -= value;
            }
        }
        public delegate void EditChangedDelegate();

        /// <summary>
        /// True only while a cell edit is open and its editor holds text; editMode is kept by the
        /// edit-begin and edit-end handlers only when EditChanged has subscribers, so without them
        /// this stays false.
        /// </summary>
        public bool EditMode
        {
            get
            {
                if (this.editMode)
                {
                    if (this.dgv.EditingControl != null)
                    {
                        return ((DataGridViewTextBoxEditingControl)this.dgv.EditingControl).Text.Length > 0;
                    }
                }
                return false;
            }
        }

        private void dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (this.editChangedHandler != null)
            {
                this.editMode = false;
                this.editChangedHandler();
            }
        }

        /// <summary>
        /// Set an externally defined Value for the control
        /// </summary>
        public void SetValue(object value)
        {
            // Only AutoExpand mode treats the first search cell as the control's value; otherwise
            // the call does nothing.
            if (this.autoExpand)
            {
                if (this.dgv.Columns.Count > 0)
                {
                    if (this.dgv.Rows.Count > 0)
                    {
                        this.dgv.Rows[0].Cells[0].Value = value;
                    }
                }
            }
        }

        private void clearAllSearchCriteriaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ClearData();
        }

        /// <summary>
        /// editMode is set before the event so handlers that read EditMode see the new state.
        /// </summary>
        private void dgv_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (this.editChangedHandler != null)
            {
                this.editMode = true;
                this.editChangedHandler();
            }
        }

        private void dgv_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            this.FireColumnChanged();
        }

        private void dgv_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            this.FireColumnChanged();
        }

        /// <summary>
        /// Init always adds a search row, so this is true mainly before the first Init or when the
        /// grid has no columns.
        /// </summary>
        public bool IsEmpty()
        {
            if (this.dgv.Columns.Count == 0)
            {
                return true;
            }
            if (this.dgv.Rows.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Grows the control to six row heights plus 2 px (a row height of 22 gives 134), focuses
        /// the grid and opens the first search cell's editor with its text selected. inWork keeps
        /// the focus events this causes from re-entering, errors are swallowed, and Expanded is
        /// raised on every call not blocked by inWork, even when nothing was resized.
        /// </summary>
        void Expand()
        {
            if (this.inWork)
            {
                return;
            }
            this.inWork = true;
            try
            {
                if (this.dgv.Columns.Count > 0)
                {
                    if (this.dgv.Rows.Count > 0)
                    {
                        this.Height = 6 * this.dgv.Rows[0].Height + 2;
                        this.expanded = true;
                        this.dgv.Focus();
                        // The current cell is moved to the first search cell only when it is
                        // elsewhere.
                        if (this.dgv.CurrentCell.RowIndex == 0 && this.dgv.CurrentCell.ColumnIndex == 0)
                        {
                        }
                        else
                        {
                            this.dgv.CurrentCell = this.dgv.Rows[0].Cells[0];
                        }
                        if (!this.dgv.IsCurrentCellInEditMode)
                        {
                            this.dgv.BeginEdit(true);
                        }
                    }
                }
            }
            catch
            {
            }
            this.inWork = false;
            if (this.expandedHandler != null)
            {
                this.expandedHandler(this);
            }
        }
        /// <summary>
        /// Acts only while expanded: CloseList settles the value and shrinks the control, then
        /// SelectedChanged(true) is raised. inWork keeps the grid events raised meanwhile from
        /// re-entering.
        /// </summary>
        public void Collapse()
        {
            if (this.inWork)
            {
                return;
            }
            this.inWork = true;
            try
            {
                if (this.dgv.Columns.Count > 0)
                {
                    if (this.dgv.Rows.Count > 0)
                    {
                        if (this.expanded)
                        {
                            this.CloseList();
                            this.expanded = false;
                            if (this.selectedChangedHandler != null)
                            {
                                selectedChangedHandler(true);
                            }
                        }
                    }
                }

            }
            catch
            {
            }
            this.inWork = false;
        }

        /// <summary>
        /// In AutoExpand mode, focus entering the grid opens the list.
        /// </summary>
        private void dgv_Enter(object sender, EventArgs e)
        {
            if (this.autoExpand && this.dgv.Rows.Count > 0)
            {
                if (!this.expanded)
                {
                    this.Expand();
                }
            }
        }

        /// <summary>
        /// Shrinks the control back to one row. A selected data row wins and its first value goes
        /// to the editor and the search cell; otherwise the typed text is compared with the first
        /// column ignoring case, a match takes the row's spelling ("abc" becomes "ABC"), and no
        /// match clears the cell, so only listed values remain.
        /// </summary>
        private void CloseList()
        {
            if (this.autoExpand && this.dgv.Rows.Count > 0)
            {
                this.Height = this.dgv.Rows[0].Height - 1;
                if (this.dgv.SelectedRows.Count == 1 && this.dgv.SelectedRows[0].Index > 0)
                {
                    try
                    {
                        object value = this.dgv.SelectedRows[0].Cells[0].Value;
                        if (this.dgv.EditingControl != null)
                        {
                            this.dgv.EditingControl.Text = value.ToString();
                        }
                        // The editor is committed and the current cell cleared before Value is
                        // written, so closing the edit cannot write the editor text over it.
                        this.dgv.EndEdit();
                        this.dgv.CurrentCell = null;
                        this.dgv.Rows[0].Cells[0].Value = value;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    bool found = false;
                    foreach (DataGridViewRow r in this.dgv.Rows)
                    {
                        if (r.Index > 0)
                        {
                            if (this.dgv.Rows[0].Cells[0].Value.ToString().ToLower() == r.Cells[0].Value.ToString().ToLower())
                            {
                                this.dgv.Rows[0].Cells[0].Value = r.Cells[0].Value.ToString();
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        this.dgv.Rows[0].Cells[0].Value = "";
                    }
                }

            }
        }

        /// <summary>
        /// In AutoExpand mode, focus leaving the grid closes the list and settles its value.
        /// </summary>
        private void dgv_Leave(object sender, EventArgs e)
        {
            if (this.autoExpand && this.dgv.Rows.Count > 0)
            {
                Collapse();
            }
        }

        /// <summary>
        /// Return accepts the value and Escape restores crtValue; both close the list and move
        /// focus to the next tab stop among the parent's controls.
        /// </summary>
        private void dgv_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.autoExpand && this.dgv.Rows.Count > 0)
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    this.Collapse();
                    this.Parent.SelectNextControl(this, true, true, false, true);
                }
                if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    this.Collapse();
                    this.dgv.Rows[0].Cells[0].Value = this.crtValue;
                    this.Parent.SelectNextControl(this, true, true, false, true);
                }
            }
        }

        private void dgv_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.autoExpand && this.dgv.Rows.Count > 0)
            {
                if (!this.expanded)
                {
                    this.Expand();
                }
            }
        }

        /// <summary>
        /// Runs in every mode: Collapse does nothing unless expanded, but focus always moves to the
        /// next tab stop, wrapping around, so Parent must be set.
        /// </summary>
        private void dgv_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Collapse();
            this.Parent.SelectNextControl(this, true, true, false, true);
        }
        #endregion
    }
}
