/*
 * Runs the plug-in's jobs against the shared repository; each test opens the plug-in through
 * Opened and disposes it at the end. Fields are looked up by property name and read or set through
 * their Value. The tests cover the form built from the repository's model, error dialogs on a bad
 * login or an unreachable server, picking a supplier, and the derived title and destination. They
 * also cover enabling upload, uploading at once or later from a saved context, tags, clearing and
 * text insertion. Stored and Property read what an upload left in the repository's content store.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SearchData.Tests;
using Xunit;

namespace SelleVik.Tests
{
    /// <summary>
    /// The plug-in's jobs, each from its start in the host's order of calls.
    /// </summary>
    [Collection("repository")]
    public class PluginJobsTests
    {
        /// <summary>
        /// Injected once for the "repository" collection and passed to each Opened.
        /// </summary>
        readonly Repository repository;

        public PluginJobsTests(Repository repository)
        {
            this.repository = repository;
        }

        [Fact]
        public void OpenBuildsTheFormFromTheRepositorysModel()
        {
            using (Opened o = new Opened(repository))
            {
                // Titles come from the model's labels, not from the property names.
                Assert.Equal("Lieferant", o["may:supplierNumber"].Title);
                Assert.Equal("Ort", o["may:location"].Title);
                Assert.Equal(Metadata.Type.date, o["may:recordDate"].MetaType);
                Assert.Equal(Metadata.Type.number, o["may:recordAmount"].MetaType);
                // The model can hide one field and mark another mandatory.
                Assert.False(o["may:supplierName"].Visible);
                Assert.True(o["may:location"].Mandatory);
                // A mandatory field's label is red while the field is empty and turns black once
                // it holds a value.
                Assert.Equal(Color.Red, Ui.Get<Label>(o["may:location"], "label").ForeColor);
                o["may:location"].Value = "Berlin";
                Assert.Equal(Color.Black, Ui.Get<Label>(o["may:location"], "label").ForeColor);
            }
        }

        [Fact]
        public void OpenWithAWrongPasswordShowsTheErrorDialog()
        {
            Opened o = null;
            // The error dialog is closed as it appears; construction still returns, so the test
            // can dispose the result.
            string title = Ui.OnDialog(() => o = new Opened(repository, "wrong"), f => f.Close());
            using (o)
            {
                Assert.Equal("SAP Demo Plugin", title);
                // After a failed login no field is built, so the lookup returns null.
                Assert.Null(o["may:location"]);
            }
            // A repository that is down ends there too.
            title = Ui.OnDialog(() => o = new Opened(repository, endpoint: "http://127.0.0.1:1/alfresco/api"), f => f.Close());
            using (o)
            {
                Assert.Equal("SAP Demo Plugin", title);
            }
        }

        [Fact]
        public void PickingASupplierFillsItsNameAndAddress()
        {
            using (Opened o = new Opened(repository))
            {
                o.PickSupplier("nord");
                // Typing "nord" picks supplier L300; its number field shows code and name, and the
                // other fields take its name and address.
                Assert.Equal("L300 - Nordlicht AG", o["may:supplierNumber"].Value);
                Assert.Equal("Nordlicht AG", o["may:supplierName"].Value);
                Assert.Equal("Hafenstraße 3", o["may:street"].Value);
                Assert.Equal("20095", o["may:zip"].Value);
                Assert.Equal("Hamburg", o["may:location"].Value);
            }
        }

        [Fact]
        public void RefreshingTheSupplierListNeedsOleDbWhichMonoLacks()
        {
            using (Opened o = new Opened(repository))
            {
                o.Supplier.GetValue();
                ToolStrip tools = Ui.Get<ToolStrip>(o.Plugin.UI, "toolStripRefresh");
                // Pressing the refresh button fails with the plug-in's error dialog.
                string title = Ui.OnDialog(() => tools.Items[0].PerformClick(), f => f.Close());
                Assert.Equal("SAP Demo Plugin", title);
                // The list read from the cache stays.
                o.PickSupplier("acme");
                Assert.Equal("Berlin", o["may:location"].Value);
            }
        }

        [Fact]
        public void TitleAndDestinationComeFromNumberDateAndSupplier()
        {
            using (Opened o = new Opened(repository))
            {
                o.Fill();
                // The title joins a prefix, the record number and the record date as day, month
                // and year.
                Assert.Equal("ERG 4711 05.03.2014", o.Plugin.GetDocumentTitle(o.Plugin.DocumentPath));
                o.Plugin.UI.SavedShortKey = "L100";
                o.Plugin.UI.SavedCompanyName = "Acme / GmbH";
                // The slash in the saved company name is dropped with one of its spaces, so the
                // name stays one folder. The destination is code and name, then a fixed folder,
                // then the record year.
                Assert.Equal("iFresco Import/L100 - Acme GmbH/Eingangsrechnungen/2014", o.Plugin.GetDestination(o.Plugin.DocumentPath));
            }
        }

        [Fact]
        public void UploadIsEnabledOnlyWhileTheMandatoryFieldsAreFilled()
        {
            using (Opened o = new Opened(repository))
            {
                o.Plugin.EnableUploadIntern();
                // Nothing is filled yet, so upload starts disabled.
                Assert.False(o.UploadEnabled);
                o.Fill();
                Assert.True(o.UploadEnabled);
                o["may:street"].Value = "";
                // Emptying one mandatory field disables upload again.
                Assert.False(o.UploadEnabled);
            }
        }

        XmlDocument Stored(string name)
        {
            // The same folders as the destination path, below the repository's content store.
            string folder = Path.Combine(repository.Store, "content", "iFresco Import", "L100 - Acme GmbH", "Eingangsrechnungen", "2014");
            // The stored content must be the test document's text; its metadata sits beside it in
            // a file named with ".xml" appended.
            Assert.Equal("a scanned invoice", File.ReadAllText(Path.Combine(folder, name)));
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, name + ".xml"));
            return doc;
        }

        static string Property(XmlDocument doc, string name)
        {
            // Metadata is stored by property name without its prefix, such as "supplierNumber".
            return doc.SelectSingleNode("document/metadata[@name='" + name + "']/@value").Value;
        }

        [Fact]
        public void UploadNowStoresTheDocumentUnderItsTitleWithMetadataAndTags()
        {
            using (Opened o = new Opened(repository))
            {
                o.Fill();
                o["may:recordNumber"].Value = "1001";
                TextBox newTags = Ui.Get<TextBox>(Ui.Get<PluginInterface.TagsControl>(o.Plugin.UI, "tagsControl"), "newTagsBox");
                newTags.Text = "Eilig";
                // A null context uploads the current form at once; an id starting with "!" marks a
                // failure and is shown as the assertion's message.
                string id = o.Plugin.Upload(null);
                Assert.False(id.StartsWith("!"), id);
                XmlDocument doc = Stored("ERG 1001 05.03.2014.pdf");
                Assert.Equal(id, doc.DocumentElement.GetAttribute("id"));
                Assert.Equal("L100", Property(doc, "supplierNumber"));
                Assert.Equal("Acme GmbH", Property(doc, "supplierName"));
                // The amount is stored with a point, and the date in ISO form with an offset.
                Assert.Equal("12.5", Property(doc, "recordAmount"));
                Assert.Equal("2014-03-05T00:00:00.000+00:00", Property(doc, "recordDate"));
                // Each property also carries its model's namespace.
                Assert.Equal("http://example.com/model/may/1.0", doc.SelectSingleNode("document/metadata[@name='zip']/@model").Value);
                Assert.Equal("Eilig", doc.SelectSingleNode("document/tag/@name").Value);
                // The tag typed in the box is sent with a node reference from the repository's
                // store.
                Assert.StartsWith("workspace://SpacesStore/", doc.SelectSingleNode("document/tag/@nodeRef").Value);
                // Once uploaded, the next check resets the record id to the document's name.
                o.Plugin.CheckMandatory();
                Assert.Equal(Path.GetFileNameWithoutExtension(o.Plugin.DocumentPath), o["may:recordId"].Value);
            }
        }

        [Fact]
        public void UploadLaterStoresFromTheSavedContext()
        {
            using (Opened o = new Opened(repository))
            {
                o.Fill();
                o["may:recordNumber"].Value = "1002";
                XmlDocument saved = new XmlDocument();
                saved.AppendChild(saved.CreateElement("upload"));
                // Writes everything Upload needs into the element: destination, title, document
                // type and the metadata.
                o.Plugin.GetUploadContext(saved.DocumentElement);
                XmlElement context = saved.DocumentElement;
                Assert.Equal("iFresco Import/L100 - Acme GmbH/Eingangsrechnungen/2014", context.GetAttribute("destination"));
                Assert.Equal("ERG 1002 05.03.2014", context.GetAttribute("title"));
                Assert.Equal("may:sapDocument", context.GetAttribute("doctype"));
                // The amount's comma becomes a point: "12,50" reads as 12.5 in the host's culture.
                Assert.Equal("12.5", context.SelectSingleNode("metadatas/metadata[@name='recordAmount']/@value").Value);

                // Emptying the form shows that the later upload reads only the saved context.
                o.Plugin.ClearFields();
                string id = o.Plugin.Upload(context);
                Assert.False(id.StartsWith("!"), id);
                Assert.Equal("Acme GmbH", Property(Stored("ERG 1002 05.03.2014.pdf"), "supplierName"));
            }
        }

        [Fact]
        public void TagsAreListedCheckedCreatedAndCleared()
        {
            using (Opened o = new Opened(repository))
            {
                PluginInterface.TagsControl tags = Ui.Get<PluginInterface.TagsControl>(o.Plugin.UI, "tagsControl");
                FlowLayoutPanel list = Ui.Get<FlowLayoutPanel>(tags, "list");
                Assert.Contains("Rechnung", list.Controls.Cast<Control>().Select(c => c.Text));
                ((CheckBox)list.Controls.Cast<Control>().First(c => c.Text == "Rechnung")).Checked = true;
                // After an existing tag is checked, a new tag is typed along with a differently
                // cased copy of the checked one.
                Ui.Get<TextBox>(tags, "newTagsBox").Text = "Neu, rechnung";

                AlfrescoNetClient.ObjectTag[] sent = o.Plugin.GetTags();
                // "rechnung" matches the checked tag ignoring case and is sent once; "Neu" follows
                // it.
                Assert.Equal(new[] { "Rechnung", "Neu" }, sent.Select(t => t.name).ToArray());
                // The new tag is created in the repository under the node reference that was sent.
                Assert.Contains(repository.Client().GetTags(), t => t.name == "Neu" && t.nodeRef == sent[1].nodeRef);
                // A created tag appears in the list already checked.
                Assert.True(((CheckBox)list.Controls.Cast<Control>().First(c => c.Text == "Neu")).Checked);

                o.Plugin.ClearTags();
                Assert.Empty(tags.GetTags());
            }
        }

        [Fact]
        public void ClearEmptiesTheForm()
        {
            using (Opened o = new Opened(repository))
            {
                o.Fill();
                o.Plugin.ClearFields();
                Assert.Equal("", o["may:supplierNumber"].Value);
                Assert.Equal("", o["may:location"].Value);
                // Text fields become empty and the amount zero.
                Assert.Equal(0.0, o["may:recordAmount"].Value);
                // The date reads as text starting with today's date in year-month-day order.
                Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), (string)o["may:recordDate"].Value);
                Assert.Equal("", o.Plugin.UI.Title);
            }
        }

        [Fact]
        public void InsertedTextReplacesTheSelectionOfTheFocusedField()
        {
            using (Opened o = new Opened(repository))
            {
                TextBox number = (TextBox)o["may:recordNumber"].control;
                number.Focus();
                number.Text = "AB";
                // Puts the caret after "A" with nothing selected.
                number.Select(1, 0);
                o.Plugin.SetValue("47");
                // The text goes in at the caret of the focused field only; the other fields stay
                // empty.
                Assert.Equal("A47B", o["may:recordNumber"].Value);
                Assert.Equal("", o["may:street"].Value);
            }
        }
    }
}
