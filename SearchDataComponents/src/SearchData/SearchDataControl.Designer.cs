namespace SearchData
{
    partial class SearchDataControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchDataControl));
            this.contextMenuGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearSearchCriteriaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearAllSearchCriteriaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuColumns = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dgv = new System.Windows.Forms.DataGridView();
            this.contextMenuGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuGrid
            // 
            this.contextMenuGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearSearchCriteriaToolStripMenuItem,
            this.clearAllSearchCriteriaToolStripMenuItem});
            this.contextMenuGrid.Name = "contextMenuGrid";
            this.contextMenuGrid.Size = new System.Drawing.Size(276, 48);
            // 
            // clearSearchCriteriaToolStripMenuItem
            // 
            this.clearSearchCriteriaToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("clearSearchCriteriaToolStripMenuItem.Image")));
            this.clearSearchCriteriaToolStripMenuItem.Name = "clearSearchCriteriaToolStripMenuItem";
            this.clearSearchCriteriaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Back) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control)));
            this.clearSearchCriteriaToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.clearSearchCriteriaToolStripMenuItem.Text = "Clear search criteria";
            this.clearSearchCriteriaToolStripMenuItem.Click += new System.EventHandler(this.clearSearchCriteriaToolStripMenuItem_Click);
            // 
            // clearAllSearchCriteriaToolStripMenuItem
            // 
            this.clearAllSearchCriteriaToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("clearAllSearchCriteriaToolStripMenuItem.Image")));
            this.clearAllSearchCriteriaToolStripMenuItem.Name = "clearAllSearchCriteriaToolStripMenuItem";
            this.clearAllSearchCriteriaToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((((((System.Windows.Forms.Keys.RButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Back) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
            this.clearAllSearchCriteriaToolStripMenuItem.Size = new System.Drawing.Size(275, 22);
            this.clearAllSearchCriteriaToolStripMenuItem.Text = "Clear all search criteria";
            this.clearAllSearchCriteriaToolStripMenuItem.Click += new System.EventHandler(this.clearAllSearchCriteriaToolStripMenuItem_Click);
            // 
            // contextMenuColumns
            // 
            this.contextMenuColumns.Name = "contextMenuColumns";
            this.contextMenuColumns.Size = new System.Drawing.Size(61, 4);
            this.contextMenuColumns.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuColumns_Opening);
            this.contextMenuColumns.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuColumns_ItemClicked);
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToOrderColumns = true;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgv.Location = new System.Drawing.Point(0, 0);
            this.dgv.Margin = new System.Windows.Forms.Padding(0);
            this.dgv.MultiSelect = false;
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersVisible = false;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(590, 367);
            this.dgv.TabIndex = 0;
            this.dgv.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgv_CellBeginEdit);
            this.dgv.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellEndEdit);
            this.dgv.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_CellMouseClick);
            this.dgv.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgv_CellPainting);
            this.dgv.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellValueChanged);
            this.dgv.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dgv_ColumnDisplayIndexChanged);
            this.dgv.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgv_ColumnHeaderMouseClick);
            this.dgv.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dgv_ColumnWidthChanged);
            this.dgv.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgv_EditingControlShowing);
            this.dgv.SelectionChanged += new System.EventHandler(this.dgv_SelectionChanged);
            this.dgv.Sorted += new System.EventHandler(this.dgv_Sorted);
            this.dgv.Enter += new System.EventHandler(this.dgv_Enter);
            this.dgv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyDown);
            this.dgv.Leave += new System.EventHandler(this.dgv_Leave);
            this.dgv.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dgv_MouseClick);
            this.dgv.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dgv_MouseDoubleClick);
            // 
            // SearchDataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv);
            this.Name = "SearchDataControl";
            this.Size = new System.Drawing.Size(590, 367);
            this.contextMenuGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgv;
        private System.Windows.Forms.ContextMenuStrip contextMenuGrid;
        private System.Windows.Forms.ToolStripMenuItem clearSearchCriteriaToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuColumns;
        private System.Windows.Forms.ToolStripMenuItem clearAllSearchCriteriaToolStripMenuItem;

    }
}
