using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SearchData.Tests;
using SearchDataComponents;

namespace SelleVik.Tests
{
    /// <summary>
    /// The plug-in as the host stand-in joins it: a Plugin on a document, its UI in a shown
    /// window, Init called with a repository client.
    /// </summary>
    class Opened : IDisposable
    {
        public readonly Plugin Plugin = new Plugin();
        public readonly Form Form = new Form();
        public bool? UploadEnabled;

        public Opened(Repository repository, string password = Repository.Password, string endpoint = null)
        {
            string document = Path.Combine(Path.GetTempPath(), "scan" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(document, "a scanned invoice");
            Plugin.DocumentPath = document;
            Plugin.EnableUpload += delegate (bool enable) { UploadEnabled = enable; };
            Form.Size = new Size(500, 650);
            Plugin.UI.Dock = DockStyle.Fill;
            Form.Controls.Add(Plugin.UI);
            Form.Show();
            Application.DoEvents();
            Plugin.Init(endpoint == null ? repository.Client(password) : new AlfrescoNetClient.AlfrescoNet(endpoint, Repository.User, password));
            Application.DoEvents();
        }

        public Metadata this[string name]
        {
            get { return Plugin.UI.GetMetadata(name); }
        }

        public NewSearch Supplier
        {
            get { return (NewSearch)this["may:supplierNumber"].CustomControl; }
        }

        /// <summary>
        /// Types into the supplier box and picks the first row the list offers.
        /// </summary>
        public void PickSupplier(string typed)
        {
            NewSearch ns = Supplier;
            ns.Focus();
            Application.DoEvents();
            ns.SetValue(typed);
            DataGridView list = Ui.Get<DataGridView>(ns, "dataGridViewData");
            list.Rows[0].Selected = true;
            Ui.Call(ns, "Collapse", false);
        }

        /// <summary>
        /// Fills every mandatory field: the supplier, the record number and the amount.
        /// </summary>
        public void Fill()
        {
            PickSupplier("acme");
            this["may:recordNumber"].Value = "4711";
            this["may:recordDate"].Value = new DateTime(2014, 3, 5);
            this["may:recordAmount"].Value = "12,50";
        }

        public void Dispose()
        {
            Form.Dispose();
            File.Delete(Plugin.DocumentPath);
        }
    }
}
