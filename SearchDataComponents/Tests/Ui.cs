/*
 * Test helpers that put a control into a shown window, answer an edit dialog by filling its text
 * boxes, and build a small supplier table. Tests run one at a time because OnDialog scans
 * Application.OpenForms, which all tests share.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SearchData.Tests
{
    /// <summary>
    /// Shows the 002 controls in a real window (under Xvfb) and fills their edit dialogs.
    /// </summary>
    static partial class Ui
    {
        public static Form Show(Control control)
        {
            Form form = new Form();
            form.Size = new Size(700, 450);
            control.Location = new Point(0, 0);
            control.Size = new Size(680, 400);
            form.Controls.Add(control);
            form.Show();
            // Pending messages are processed so the form and control are created and laid out
            // before a test uses them.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Fills the text boxes of an edit dialog in order and presses OK.
        /// </summary>
        public static Action<Form> Fill(params string[] values)
        {
            return delegate (Form f)
            {
                int i = 0;
                foreach (Control c in f.Controls)
                {
                    // Text boxes are filled in f.Controls order; extra values are ignored and
                    // unmatched boxes keep their text, e.g. two values on three boxes fill the
                    // first two.
                    if (c is TextBox && i < values.Length)
                    {
                        c.Text = values[i++];
                    }
                }
                // Setting DialogResult closes the modal form, as OnDialog requires of its answer.
                f.DialogResult = DialogResult.OK;
            };
        }

        public static DataTable Suppliers()
        {
            DataTable dt = new DataTable("suppliers");
            dt.Columns.Add("code");
            dt.Columns.Add("name");
            dt.Columns.Add("location");
            // Two names start with "Acme", and the names include a quote, a percent sign and
            // brackets.
            dt.Rows.Add("L100", "Acme GmbH", "Berlin");
            dt.Rows.Add("L200", "O'Neil Ltd", "Hamburg");
            dt.Rows.Add("L300", "Schmidt 50% [Rabatt]", "Berlin");
            dt.Rows.Add("L400", "Acme Nord", "Kiel");
            return dt;
        }
    }
}
