// Stand-in for the host program that loads the plug-in: one window that creates the plug-in,
// shows its form and does the host's part, no more: Upload (enabled while the plug-in says the
// mandatory fields are filled), Save for later and Upload saved (through <document>.upload.xml),
// Clear, and Insert, which sends the text of the box at the bottom into the focused field.
//
// Host.exe <repository endpoint> <user> <password> <document>
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using AlfrescoNetClient;
using SelleVik;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            AlfrescoNet alf = new AlfrescoNet(args[0], args[1], args[2]);
            Plugin plugin = new Plugin();
            plugin.DocumentPath = Path.GetFullPath(args[3]);
            string saved = plugin.DocumentPath + ".upload.xml";

            Form form = new Form();
            form.Text = "Host - " + plugin.DocumentPath;
            form.Size = new System.Drawing.Size(560, 640);
            ToolStrip tools = new ToolStrip();
            ToolStripButton upload = new ToolStripButton("Upload");
            ToolStripButton save = new ToolStripButton("Save for later");
            ToolStripButton uploadSaved = new ToolStripButton("Upload saved");
            ToolStripButton clear = new ToolStripButton("Clear");
            TextBox text = new TextBox();
            text.Dock = DockStyle.Bottom;
            ToolStripButton insert = new ToolStripButton("Insert");
            tools.Items.AddRange(new ToolStripItem[] { upload, save, uploadSaved, clear, new ToolStripSeparator(), insert });
            StatusStrip status = new StatusStrip();
            ToolStripStatusLabel result = new ToolStripStatusLabel();
            status.Items.Add(result);

            upload.Enabled = false;
            plugin.EnableUpload += delegate (bool enable) { upload.Enabled = enable; };
            upload.Click += delegate { result.Text = Result(plugin.Upload(null)); };
            save.Click += delegate
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateElement("upload"));
                plugin.GetUploadContext(doc.DocumentElement);
                doc.Save(saved);
                result.Text = "Saved " + saved;
            };
            uploadSaved.Click += delegate
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(saved);
                result.Text = Result(plugin.Upload(doc.DocumentElement));
            };
            clear.Click += delegate { plugin.ClearFields(); };
            // A tool strip button takes no focus, so the text goes to the field that has it.
            insert.Click += delegate { plugin.SetValue(text.Text); };

            plugin.UI.Dock = DockStyle.Fill;
            form.Controls.Add(plugin.UI);
            form.Controls.Add(tools);
            form.Controls.Add(text);
            form.Controls.Add(status);
            form.Shown += delegate
            {
                plugin.Init(alf);
                plugin.EnableUploadIntern();
            };
            form.FormClosed += delegate { plugin.End(); };
            Application.Run(form);
        }

        /// <summary>
        /// The plug-in answers the new id, or "!" and the error.
        /// </summary>
        static string Result(string id)
        {
            return id.StartsWith("!") ? "Upload failed: " + id.Substring(1) : "Uploaded as " + id;
        }
    }
}
