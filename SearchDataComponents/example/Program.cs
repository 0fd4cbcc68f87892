using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SearchData;
using SearchDataComponents;

namespace Example
{
    /// <summary>
    /// Shows the rows of a CSV file (first line: column names) in a NewSearch, a NewEditData and a
    /// SearchDataControl, one under the other.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            DataTable dt = new DataTable(Path.GetFileNameWithoutExtension(args[0]));
            string[] lines = File.ReadAllLines(args[0]);
            foreach (string name in lines[0].Split(','))
            {
                dt.Columns.Add(name.Trim());
            }
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length > 0)
                {
                    dt.Rows.Add(lines[i].Split(','));
                }
            }
            string first = dt.Columns[0].ColumnName;

            Form form = new Form();
            form.Text = "SearchData example - " + args[0];
            form.Size = new Size(800, 720);

            NewSearch search = new NewSearch();
            search.Location = new Point(8, 490);
            search.Width = 400;
            Label chosen = new Label();
            chosen.Location = new Point(420, 492);
            chosen.AutoSize = true;
            search.SelectedChanged += delegate { chosen.Text = "Chosen: " + search.GetValue(); };

            NewEditData edit = new NewEditData();
            edit.Location = new Point(8, 8);
            edit.Size = new Size(770, 260);
            edit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            SearchDataControl grid = new SearchDataControl("example");
            grid.Location = new Point(8, 276);
            grid.Size = new Size(770, 200);
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // The search box comes last, so its list drops down over the free space below.
            form.Controls.AddRange(new Control[] { edit, grid, chosen, search });
            // The grids are filled once the window is shown, so that their columns are laid out.
            form.Shown += delegate
            {
                search.SetTable(dt.Copy(), first);
                edit.SetTable(dt.Copy(), "", first, "", "", null);
                grid.Init(dt.Copy(), null, true, "", "", "");
            };
            Application.Run(form);
        }
    }
}
