/*
 * A search-as-you-type drop-down control: a text box sits above a hidden grid that is bound
 * through a BindingSource to a DataTable and shows only one chosen column. SetTable loads a table
 * and picks the column. Each keystroke re-filters the BindingSource, and the grid paints the
 * matched part of each value in red. Entering the control expands the grid and raises Expanded.
 * Leaving, pressing Return or clicking a row collapses it, copies the selected row's value into
 * the text box and raises SelectedChanged.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SearchDataComponents
{
	/// <summary>
	/// Carries a column name and a data string, fixed at construction.
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs
	{
		public string Column
		{
			get { return column; }
		}

		public string Data
		{
			get { return data; }
		}

		private string column = "";
		private string data = "";

		public SelectionChangedEventArgs(string column, string data)
		{
			this.column = column;
			this.data = data;
		}
	}

	public partial class NewSearch : UserControl
	{
		public delegate void ExpandedDelegate(object sender);
		public delegate void SelectedChangedDelegate();

		/// <summary>
		/// Sits between the current DataTable and the grid; its DataSource is null when no table is
		/// loaded, and the table methods and GetValue read the table back from it.
		/// </summary>
		private BindingSource bs = new BindingSource();
		private string column = "";

		private ExpandedDelegate expandedHandler = null;
		private SelectedChangedDelegate selectedChangedHandler = null;

		/// <summary>
		/// Last text applied as a filter; reset whenever the table is replaced or cleared.
		/// </summary>
		private string crtFilter = "";

		#region Expanded

		/// <summary>
		/// Handlers are kept in expandedHandler and invoked by Expand with this control as sender.
		/// </summary>
		public event ExpandedDelegate Expanded
		{
			add
			{
				expandedHandler += value;
			}
			remove
			{
				expandedHandler -= value;
			}
		}

		#endregion

		#region SelectedChanged

		public event SelectedChangedDelegate SelectedChanged
		{
			add
			{
				selectedChangedHandler += value;
			}
			remove
			{
				selectedChangedHandler -= value;
			}
		}

		#endregion

		/// <summary>
		/// One-shot timer: Enter starts it, and the tick stops it, so the text selection and grid
		/// reset happen once, after Enter has finished.
		/// </summary>
		private Timer selectTimer = new Timer();

		public NewSearch()
		{
			InitializeComponent();

			// The grid binds to the same BindingSource for the control's lifetime;
			// DataBindingComplete re-hides the other columns after every rebinding.
			dataGridViewData.DataSource = bs;
			dataGridViewData.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(dataGridViewData_DataBindingComplete);

			selectTimer.Interval = 10;
			selectTimer.Tick += new EventHandler(selectTimer_Tick);
		}

		void selectTimer_Tick(object sender, EventArgs e)
		{
			selectTimer.Stop();

			textBoxSearch.SelectAll();

			dataGridViewData.ClearSelection();
		}

		protected override void DestroyHandle()
		{
			selectTimer.Dispose();
			base.DestroyHandle();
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
		/// Mono binds the grid anew when its handle is created, which makes every column again, so
		/// only the search column is shown again, filling the list.
		/// </summary>
		private void dataGridViewData_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			foreach (DataGridViewColumn col in dataGridViewData.Columns)
			{
				// Uses the field column, so a rebinding done before SetTable updates that field
				// hides columns by the previous name.
				col.Visible = col.DataPropertyName == column;
				col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			}
		}

		public void ClearTable()
		{
			// The control owns the bound table: clearing it disposes the table, so callers must
			// not use it afterwards.
			if (bs.DataSource != null)
			{
				DataTable tempDataTable = (bs.DataSource as DataTable);
				bs.DataSource = null;
				Rebind();
				tempDataTable.Dispose();
				dataGridViewData.Visible = false;
			}
			crtFilter = "";
		}

		/// <summary>
		/// Disposes any previously bound table, empties the search text and binds dt; a null dt
		/// just clears the control. A table with rows enables the control, but nothing here
		/// disables it for an empty one.
		/// </summary>
		public void SetTable(DataTable dt, string column)
		{
			if (bs.DataSource != null)
			{
				DataTable tempDataTable = (bs.DataSource as DataTable);
				bs.DataSource = null;
				tempDataTable.Dispose();
			}
			textBoxSearch.Clear();
			if (dt != null)
			{
				// Makes the LIKE filter in Filter ignore case, which matches the lower-case
				// comparisons used when filtering rows and painting.
				dt.CaseSensitive = false;
			}
			crtFilter = "";

			if (dt == null)
			{
				ClearTable();
				return;
			}

			bs.DataSource = dt;
			Rebind();
			// Repeated here because Rebind's DataBindingComplete ran with the old column name,
			// which is only updated below.
			foreach (DataGridViewColumn col in dataGridViewData.Columns)
			{
				col.Visible = col.DataPropertyName == column;
				col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			}
			dataGridViewData.ClearSelection();

			this.column = column;

			// enable control
			if (dt.Rows.Count > 0)
			{
				this.Enabled = true;
			}
		}

		public void SetValue(string value)
		{
			textBoxSearch.Text = value;
		}

		public void ReplaceSelection(string value)
		{
			textBoxSearch.SelectedText = value;
		}

		public override bool Focused
		{
			get
			{
				return textBoxSearch.Focused;
			}
		}

		/// <summary>
		/// Returns the typed text only when it equals some row's search-column value exactly with
		/// ordinal, case-sensitive comparison, e.g. "berlin" against a stored "Berlin" gives "". A
		/// table must be bound.
		/// </summary>
		public string GetValue()
		{
			string value = textBoxSearch.Text;
			for (int i = 0; i < (bs.DataSource as DataTable).Columns.Count; ++i)
			{
				DataColumn dc = (bs.DataSource as DataTable).Columns[i];
				if (dc.ColumnName == column)
				{
					foreach (DataRow dr in (bs.DataSource as DataTable).Rows)
					{
						if (value == dr[i].ToString())
						{
							// value found
							return value;
						}
					}
				}
			}

			// value not found
			return "";
		}

		/// <summary>
		/// Same exact match as GetValue(), but returns the value of column name from the first
		/// matching row.
		/// </summary>
		public string GetValue(string name)
		{
			string value = textBoxSearch.Text;
			for (int i = 0; i < (bs.DataSource as DataTable).Columns.Count; ++i)
			{
				DataColumn dc = (bs.DataSource as DataTable).Columns[i];
				if (dc.ColumnName == column)
				{
					foreach (DataRow dr in (bs.DataSource as DataTable).Rows)
					{
						if (value == dr[i].ToString())
						{
							// value found
							return dr[name].ToString();
						}
					}
				}
			}

			// value not found
			return "";
		}

		public int GetCollapsedHeight()
		{
			// Same height Collapse applies, so a caller can size the control before it ever
			// collapses.
			return textBoxSearch.Height + 7;
		}

		public bool IsEmpty()
		{
			// No columns means no table is bound, since ClearTable rebinds the grid to an empty
			// source.
			return dataGridViewData.Columns.Count == 0;
		}

		private void textBoxSearch_TextChanged(object sender, EventArgs e)
		{
			Filter();

			dataGridViewData.ClearSelection();
		}

		/// <summary>
		/// After setting the filter the grid is rebound, then each listed row is checked; if any
		/// value lacks the text in lower case, the grid is unbound and shows nothing.
		/// </summary>
		private void Filter()
		{
			crtFilter = textBoxSearch.Text;

			bs.Filter = null;
			if (crtFilter.Length > 0)
			{
				// The text is taken literally: wildcards and brackets are escaped and single quotes
				// doubled, so it stays inside the quoted pattern of the filter expression.
				bs.Filter = "[" + column + "] like '%" + NewEditData.EscapeLikeValue(crtFilter) + "%'";
			}
			dataGridViewData.DataSource = bs;
			foreach (DataGridViewRow row in dataGridViewData.Rows)
			{
				string data = row.Cells[column].Value.ToString();
				if (data.ToLower().IndexOf(crtFilter.ToLower()) < 0)
				{
					dataGridViewData.DataSource = null;
					return;
				}
			}		
		}

		private void Expand()
		{
			// Height is the grid's bottom plus its top offset: with the grid at y=22 and 143 high,
			// the control becomes 187 high.
			Size = new Size(Width, dataGridViewData.Bottom + dataGridViewData.Location.Y);
			dataGridViewData.Visible = true;
			dataGridViewData.ClearSelection();

			// Lets the open list overlap sibling controls.
			BringToFront();

			if (expandedHandler != null)
			{
				expandedHandler(this);
			}
		}

		/// <summary>
		/// Copies the selected row into the text box, which fires TextChanged and re-filters, then
		/// shrinks and raises SelectedChanged; all this only while the list is open.
		/// </summary>
		private void Collapse(bool next)
		{
			if (dataGridViewData.Visible)
			{
				if (dataGridViewData.SelectedRows.Count > 0)
				{
					textBoxSearch.Text = dataGridViewData.SelectedRows[0].Cells[column].Value.ToString();
				}

				dataGridViewData.Visible = false;
				Size = new Size(Width, textBoxSearch.Height + 7);

				if (selectedChangedHandler != null)
				{
					selectedChangedHandler();
				}
			}

			// move the focus away from the current control
			if (next)
			{
				// Disabling the control while it holds focus makes the form move focus on;
				// DoEvents lets that happen before re-enabling.
				Enabled = false;
				Application.DoEvents();
				Enabled = true;
			}
		}

		private void NewSearch_Enter(object sender, EventArgs e)
		{
			Expand();

			// Captures the mouse, then filters, pumps pending messages and starts the timer, whose
			// tick selects all text and clears the grid selection after this handler returns.
			Capture = true;

			Filter();
			Application.DoEvents();
			selectTimer.Start();
		}

		private void NewSearch_Leave(object sender, EventArgs e)
		{
			Collapse(false);
		}

		private void dataGridViewData_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= -1)
			{
				// draw background
				e.Paint(e.ClipBounds,
				        DataGridViewPaintParts.Background |
				        DataGridViewPaintParts.Border |
						DataGridViewPaintParts.ContentBackground |
						DataGridViewPaintParts.ErrorIcon |
						DataGridViewPaintParts.Focus |
						DataGridViewPaintParts.SelectionBackground);

				// cell alignment
				StringFormat stringFormat = new StringFormat();
				stringFormat.Alignment = StringAlignment.Near;
				stringFormat.LineAlignment = StringAlignment.Near;

				// draw cell text
				PointF location = new PointF(e.CellBounds.Location.X, e.CellBounds.Location.Y);

				if (e.Value != null)
				{
					// cell info
					string search = textBoxSearch.Text.ToLower();
					string text = e.Value.ToString().Trim();

					// string found?
					int i = text.ToLower().IndexOf(search);

					// german shit
					int tweak = 0;
					// tweak adjusts the matched length where character 223 in one string lines up
					// with 's' in the other: a search 223 against text 's' lengthens the span by
					// one, and the reverse shortens it and skips a search character.
					if (i >= 0)
					{
						for (int j = 0; j < search.Length; ++j)
						{
							if (search[j] == (char)223)
							{
								if (text.ToLower()[i + j + tweak] == 's')
								{
									++tweak;
								}
							}
							if (text[i + j + tweak] == (char)223)
							{
								if (search[j] == 's')
								{
									--tweak;
									++j;
								}
							}
						}
					}

					// text colour
					Brush brush = null;
					// Text colour follows the cell's selected state.
					if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
					{
						brush = new SolidBrush(e.CellStyle.SelectionForeColor);
					}
					else
					{
						brush = new SolidBrush(e.CellStyle.ForeColor);
					}

					// replace selection
					if (i < 0 || search.Length == 0)
					{
						// normal text
						e.Graphics.DrawString(text, e.CellStyle.Font, brush, location, stringFormat);
					}
					else
					{
						// search text
						string[] searchText = new string[3];
						// Parts are the text before the match, the match itself and the text after
						// it; empty parts are skipped when drawing.
						for (int j = 0; j < 3; ++j)
						{
							searchText[j] = "";
						}
						if (i > 0)
						{
							searchText[0] = text.Substring(0, i);
						}
						searchText[1] = text.Substring(i, search.Length + tweak);
						if (text.Length > i + search.Length + tweak)
						{
							searchText[2] = text.Substring(i + search.Length + tweak);
						}

						for (int j = 0; j < 3; ++j)
						{
							if (searchText[j].Length == 0)
							{
								continue;
							}

							// measure strings
							SizeF substringSize = e.Graphics.MeasureString(searchText[j], e.CellStyle.Font);
							// Measuring the part twice and subtracting removes MeasureString's
							// fixed padding, e.g. 30 single and 54 doubled gives a 24-pixel
							// advance.
							SizeF entireSize = e.Graphics.MeasureString(searchText[j] + searchText[j], e.CellStyle.Font);

							// draw text
							if (j == 1)
							{
								// highlight substring
								using (Brush br = new SolidBrush(Color.Red))
								{
									e.Graphics.DrawString(searchText[j], e.CellStyle.Font, br, location, stringFormat);
								}
							}
							else
							{
								// relegate to the back
								e.Graphics.DrawString(searchText[j], e.CellStyle.Font, brush, location, stringFormat);
							}

							// adjust location
							location.X += (entireSize.Width - substringSize.Width);
						}
					}
					brush.Dispose();

					// handled
					e.Handled = true;
				}
				stringFormat.Dispose();
			}
		}

		private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
		{
			// Down moves into the list at its first row; Return collapses and moves focus onward.
			if (e.KeyCode == Keys.Down)
			{
				if (dataGridViewData.RowCount > 0)
				{
					dataGridViewData.Rows[0].Selected = true;
					dataGridViewData.Focus();
				}
			}
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				Collapse(true);
			}
		}

		private void dataGridViewData_KeyDown(object sender, KeyEventArgs e)
		{
			// Up on the first row returns to the text box, leaving nothing selected.
			if (e.KeyCode == Keys.Up &&
				dataGridViewData.SelectedRows.Count > 0 &&
				dataGridViewData.SelectedRows[0].Index == 0)
			{
				textBoxSearch.Focus();
				dataGridViewData.ClearSelection();

				e.Handled = true;
			}

			if (dataGridViewData.Rows.Count > 0)
			{
				if (e.KeyCode == Keys.Return)
				{
					e.Handled = true;
					Collapse(true);
				}
			}
		}

		private void dataGridViewData_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Printable keys typed in the list go back to the text box through SendKeys;
			// characters SendKeys treats as special are wrapped in braces so they are typed
			// literally.
			if (!char.IsControl(e.KeyChar))
			{
				e.Handled = true;
				textBoxSearch.Focus();
				string c = "";
				c += e.KeyChar;
				if ("+^%~(){}[]".IndexOf(e.KeyChar) >= 0)
				{
					c = "{" + c + "}";
				}
				SendKeys.Send(c);
			}
		}

		private void NewSearch_EnabledChanged(object sender, EventArgs e)
		{
			// The text box is hidden whenever the control is disabled, including the brief disable
			// in Collapse.
			textBoxSearch.Visible = Enabled;
		}

		private void pictureBox1_Click(object sender, EventArgs e)
		{
			if (!textBoxSearch.Focused)
			{
				textBoxSearch.Focus();
			}
		}

		private void dataGridViewData_MouseClick(object sender, MouseEventArgs e)
		{
			// Any click in the list accepts the selected row and moves focus on.
			Collapse(true);
		}
	}
}
