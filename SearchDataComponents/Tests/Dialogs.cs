using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SearchData.Tests
{
    /// <summary>
    /// Reaches the controls' private parts and answers the modal dialogs they open; both test
    /// projects compile this file.
    /// </summary>
    static partial class Ui
    {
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
    }
}
