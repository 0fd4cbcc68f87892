using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SearchData.Tests
{
    /// <summary>
    /// Shows controls in a real window (under Xvfb) and answers the modal dialogs they open.
    /// </summary>
    static class Ui
    {
        public static Form Show(Control control)
        {
            Form form = new Form();
            form.Size = new Size(700, 450);
            control.Location = new Point(0, 0);
            control.Size = new Size(680, 400);
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        /// <summary>
        /// Runs action; the first modal window it opens is handed to answer, which must close it.
        /// Returns the title of that window, or null when none opened.
        /// </summary>
        public static string OnDialog(Action action, Action<Form> answer)
        {
            string title = null;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal && f.Visible)
                    {
                        timer.Stop();
                        title = f.Text;
                        answer(f);
                        return;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return title;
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
                    if (c is TextBox && i < values.Length)
                    {
                        c.Text = values[i++];
                    }
                }
                f.DialogResult = DialogResult.OK;
            };
        }

        public static DataTable Suppliers()
        {
            DataTable dt = new DataTable("suppliers");
            dt.Columns.Add("code");
            dt.Columns.Add("name");
            dt.Columns.Add("location");
            dt.Rows.Add("L100", "Acme GmbH", "Berlin");
            dt.Rows.Add("L200", "O'Neil Ltd", "Hamburg");
            dt.Rows.Add("L300", "Schmidt 50% [Rabatt]", "Berlin");
            dt.Rows.Add("L400", "Acme Nord", "Kiel");
            return dt;
        }
    }
}
