/*
 * A user control that collects metadata and tags for a document and uploads it to a repository
 * through the plugin and client given to Init. Init fetches the form definition for the
 * may:sapDocument type over HTTP and builds the metadata fields from it. The control works in two
 * modes, chosen by the uploadContext field. While it is null, values come from the live controls.
 * While Upload runs with an XML context, GetTags, GetDocumentTitle, GetMetadata and GetDestination
 * read that element instead. GetUploadContext writes such an element from the current controls.
 * The disableEvent field mutes MetadataChanged during these steps, and newDocument makes the next
 * CheckMandatory run Shown again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using System.Xml;
using System.Windows.Forms;
using System.Drawing;

using PluginInterface;
using SearchDataComponents;

using MSG2AlfrescoAddIn;
using System.Net;
using System.IO;

namespace SelleVik
{
    public class UI : UserControl
    {
        /// <summary>
        /// The display order of the fields passed to CreateMetadata. cm:description is also
        /// supplied there as an extra field built in Init.
        /// </summary>
        string[] fieldsOrder = { "cm:description", "may:recordId", "may:supplierNumber", "may:supplierName", "may:street", "may:zip", "may:location", "may:recordNumber", "may:recordDate", "may:recordAmount"};

        private string TitleTemplate = "{0} {1} {2} {3}";
        private Panel panel;
        private Label lblTags;
        private TagsControl tagsControl;

        public UI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resets may:recordId to the document's file name without its extension, then rebuilds
        /// Title. Clearing newDocument means CheckMandatory will not repeat this until
        /// GetDestination or Upload sets the flag again.
        /// </summary>
        internal void Shown()
        {
            newDocument = false;

            string fileName = System.IO.Path.GetFileNameWithoutExtension(plugin.DocumentPath);
            plugin.SetMetadataValue("may:recordId", fileName);
            SetTitle();
        }

        /// <summary>
        /// Changes the may:recordId value, not the Title property.
        /// </summary>
        public void ChangeTitle(string title)
        {
            plugin.SetMetadataValue("may:recordId", title);
        }

        /// <summary>
        /// Builds "ERG &lt;recordNumber&gt; &lt;date as dd.MM.yyyy&gt;", where Convert.ToDateTime
        /// parses the date with the current culture. For example, number 42 and a date on day 5 of
        /// month 3 give "ERG 42 05.03." followed by the year. A missing value or an unparsable date
        /// falls back to plain "ERG".
        /// </summary>
        private void SetTitle()
        {
            try
            {
                string date = plugin.GetMetadataValue("may:recordDate").ToString();
                DateTime dt = Convert.ToDateTime(date);

                Title = "ERG " + plugin.GetMetadataValue("may:recordNumber").ToString() + " " + dt.ToString("dd.MM.yyyy");
            }
            catch (Exception )
            {
                Title = "ERG";
                return;
            }
        }

        

        SplitRenPluginInterface plugin;
        AlfrescoNetClient.AlfrescoNet alf;

        public void Init(SplitRenPluginInterface plugin, AlfrescoNetClient.AlfrescoNet alf)
        {
            this.plugin = plugin;
            this.alf = alf;

            // Sets the caption shared by every Utils dialog.
            Utils.AppTitle = "SAP Demo Plugin";

            string url = alf.EndPoint;

            int idx=url.IndexOf('/',10);
            if (idx>0)
            {
                url = url.Substring(0, idx);
            }

            string path;

            try
            {
                path = plugin.DocumentPath;
                string title = System.IO.Path.GetFileNameWithoutExtension(path);
                // Title holds the full path until SetTitle replaces it.
                this.Title = path;
                // Casts plugin to Plugin. A forced tag reload happens only on the first Init of
                // this control while refreshTags is set; later calls load without forcing. Any
                // error here, including a failed cast, is swallowed so that building the form
                // still goes on.
                if ((((Plugin)plugin).refreshTags) && !tagsLoaded)
                {
                    tagsControl.LoadTags(alf, true);
                    tagsLoaded = true;
                }
                else
                {
                    tagsControl.LoadTags(alf, false);
                }
            }
            catch (Exception)
            {
            }

            url = url + "/alfresco/service/api/formdefinitions";

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.KeepAlive = false;
            // The timeout is 10000 milliseconds and covers both opening the request stream and
            // waiting for the response.
            req.Timeout = 10000;
            req.ContentType = "application/json";

            CredentialCache myCache = new CredentialCache();
            // The credentials are registered for Basic authentication on this URL, and the request
            // offers them when the server asks.
            myCache.Add(new Uri(url), "Basic", new NetworkCredential(alf.UserName, alf.Password));

            req.Credentials = myCache;
            // The JSON body asks for the form definition of the item kind "type" with id
            // may:sapDocument.
            string text="{\r\n\"itemKind\" : \"type\",\r\n\"itemId\" : \"may:sapDocument\"\r\n}";
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            req.ContentLength = bytes.Length;
            try
            {
                // The body must be written before GetResponse sends the request; ContentLength has
                // to match the byte count. Writing it connects, so a server that is down ends in
                // the error dialog too.
                using (Stream os = req.GetRequestStream())
                {
                    os.Write(bytes, 0, bytes.Length); //Push it out there
                }

                // The whole response is read as text, and StreamReader decodes it as UTF-8 by
                // default. That text is the definition passed to CreateMetadata below.
                Stream s=req.GetResponse().GetResponseStream();
                TextReader tr = new StreamReader(s);
                string result = tr.ReadToEnd();
                tr.Dispose();
                s.Dispose();

                metadataControl.DeleteUI();
                List<Metadata> avlMetadatas = new List<Metadata>();

                avlMetadatas.Add(new Metadata((Plugin)plugin, alf, "cm:description", "Beschreibung", Metadata.Type.text, false,null, false, true, "", true));
                
                Dictionary<string, string> sync = new Dictionary<string, string>();
                // A single entry pairs may:supplierNumber with a key for an external field; it is
                // passed to CreateMetadata unchanged.
                sync.Add("may:supplierNumber", "sugar::Accounts:name");

                metadataControl.CreateMetadata((Plugin)plugin, alf, result, fieldsOrder, avlMetadatas.ToArray(), sync);
                // These field adjustments come after CreateMetadata has created the fields and
                // before CreateUI. supplierName is hidden because MetadataChanged fills it from
                // the supplier search control.
                metadataControl.GetMetadata("may:supplierNumber").Title = "Lieferant";

                metadataControl.GetMetadata("may:supplierNumber").SearchButton = false;
                metadataControl.GetMetadata("may:supplierName").Visible = false;
                metadataControl.GetMetadata("cm:description").Visible = false;

                metadataControl.GetMetadata("may:street").Mandatory = true;
                metadataControl.GetMetadata("may:zip").Mandatory = true;
                metadataControl.GetMetadata("may:location").Mandatory = true;
                metadataControl.GetMetadata("may:recordNumber").Mandatory = true;
                metadataControl.GetMetadata("may:recordDate").Mandatory = false;
                metadataControl.GetMetadata("may:recordAmount").Mandatory = true;

                // The amount is typed as a number. GetUploadContext later turns its decimal commas
                // into dots.
                metadataControl.GetMetadata("may:recordAmount").MetaType = Metadata.Type.number;
                
                
                metadataControl.CreateUI();

            }
            catch (Exception ex)
            {
                // Network, authentication and parsing failures all end in this dialog. A failure
                // before DeleteUI leaves the previous fields in place.
                Utils.DisplayError("", ex);
            }
        }

        /// <summary>
        /// Kept per control instance, so each new UI forces at most one tag reload in Init.
        /// </summary>
        bool tagsLoaded = false;

        public string Title { get; set; }

        /// <summary>
        /// Replaces every invalid file-name character with a space, trims, then collapses runs of
        /// spaces. For example, "A:B  C" becomes "A B  C" and then "A B C". Null gives an empty
        /// string.
        /// </summary>
        public string TrimForbidden(string s)
        {
            if (s == null)
                return "";

            var invalids = System.IO.Path.GetInvalidFileNameChars();
            foreach (var c in invalids)
            {
                s = s.Replace(c, ' ');
                
            }

            // also replace multiple spaces
            s = NormalizeWhiteSpace(s.Trim());
            return s;
        }

        /// <summary>
        /// Only runs of two or more space characters are merged; tabs and other whitespace stay as
        /// they are.
        /// </summary>
        public string NormalizeWhiteSpace(string s)
        {
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
            System.Text.RegularExpressions.Regex regex =  
                new System.Text.RegularExpressions.Regex("[ ]{2,}", options);
            s = regex.Replace(s, " ");
            return s;
        }

        /// <summary>
        /// Set by GetDestination and Upload, and cleared by Shown and CheckMandatory.
        /// </summary>
        bool newDocument = false;

        /// <summary>
        /// With a context set, returns its destination attribute. Otherwise it builds "iFresco
        /// Import/&lt;code&gt; - &lt;name&gt;/Eingangsrechnungen/&lt;year&gt;" from SavedShortKey
        /// and SavedCompanyName, which GetUploadContext and Upload fill before calling it. For
        /// example, code "K1" and name "A/B" give "K1 - A B" as the middle folder, followed by the
        /// four-digit year of may:recordDate. A missing or unparsable date throws to the caller.
        /// </summary>
        public string GetDestination(string documentPath)
        {
            newDocument = true;
            if (uploadContext != null)
            {
                return uploadContext.Attributes["destination"].Value;
            }

            string shortKey = TrimForbidden(this.SavedShortKey);
            string companyName = TrimForbidden(this.SavedCompanyName);

            string date = GetMetadata("may:recordDate").Value.ToString();
            DateTime dt = Convert.ToDateTime(date);
            string destination = "iFresco Import/" + shortKey + " - " + companyName + "/Eingangsrechnungen/" + dt.ToString("yyyy"); 
            return destination;
        }

        private void metadataControl_MetadataChanged(string name)
        {
            // While the guard is set, any call returns at once, including a call raised while this
            // method is still running.
            if (disableEvent)
                return;

            disableEvent = true; 
            try
            {
                if (name == "may:supplierNumber")
                {
                    // A CustomControl that is not a NewSearch makes the casts yield null, and the
                    // resulting exception ends in the error dialog.
                    string shortKey = metadataControl.GetMetadata("may:supplierNumber").Value.ToString();

                    object o = metadataControl.GetMetadata("may:supplierNumber").CustomControl;

                    string ID = (o as SearchDataComponents.NewSearch).GetValue("id");
                    string companyName = (o as SearchDataComponents.NewSearch).GetValue("name");
                    string code = (o as SearchDataComponents.NewSearch).GetValue("code");
                    string street = (o as SearchDataComponents.NewSearch).GetValue("street");
                    string zip = (o as SearchDataComponents.NewSearch).GetValue("zip");
                    string location = (o as SearchDataComponents.NewSearch).GetValue("location");

                    Metadata mdName, mdStreet, mdZip, mdLocation;

                    mdName = metadataControl.GetMetadata("may:supplierName");
                    mdName.Value = companyName;
                    mdStreet = metadataControl.GetMetadata("may:street");
                    mdStreet.Value = street;
                    mdZip = metadataControl.GetMetadata("may:zip");
                    mdZip.Value = zip;
                    mdLocation = metadataControl.GetMetadata("may:location");
                    mdLocation.Value = location;

                    if (mdName.Value != null)
                        shortKey = mdName.Value.ToString();
                }

                // Runs for every field change, so Title follows edits to recordNumber and
                // recordDate.
                SetTitle();

                ((Plugin)plugin).EnableUploadIntern();
            }
            catch (Exception ex)
            {
                Utils.DisplayError("", ex);
            }
            // Reached on both paths, because the catch does not rethrow.
            disableEvent = false;
        }

        public void SetValue(string value)
        {
            metadataControl.ReplaceSelection(value);
        }

        private void toolStripButtonRefreshCache_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // Metadata.RefreshXLS is static. It is set only around RefreshDb and cleared on
                // both the success and the error path, so it holds only during this refresh.
                Metadata.RefreshXLS = true;
                metadataControl.RefreshDb();
                Metadata.RefreshXLS = false;
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                Metadata.RefreshXLS = false;
                Utils.DisplayError("", ex);
                this.Cursor = Cursors.Default;
            }

        }

        private void tagsControl_RefreshTags()
        {
            try
            {
                // Forces a reload from the server; failures are shown instead of thrown.
                tagsControl.LoadTags(alf, true);
            }
            catch (Exception ex)
            {
                Utils.DisplayError("", ex);
            }
        }

        #region Code für Reloading

        /// <summary>
        /// Non-null only while Upload runs. It switches GetTags, GetDocumentTitle, GetMetadata and
        /// GetDestination to reading from this element.
        /// </summary>
        XmlElement uploadContext = null;

        bool disableEvent = false;

        /// <summary>
        /// Filled from the supplier search control just before the destination is built, and
        /// cleared again after a successful export or upload.
        /// </summary>
        public string SavedShortKey { get; set; }
        public string SavedCompanyName { get; set; }


        /// <summary>
        /// Writes destination, title and doctype attributes onto the given element, then appends a
        /// tags child holding tag elements with name and uuid, and a metadatas child holding
        /// metadata elements with name, value and model. The parameter shadows the field, which is
        /// normally null here, so GetTags and GetMetadata read the live controls.
        /// </summary>
        internal void GetUploadContext(XmlElement uploadContext, string documentPath)
        {
            disableEvent = true; 
            // The guard is cleared however the export ends, so later changes are handled again.
            try
            {
                // Saved before the destination lookup, because UI.GetDestination builds its path
                // from these two values.
                object o = metadataControl.GetMetadata("may:supplierNumber").CustomControl;
                SavedShortKey = (o as SearchDataComponents.NewSearch).GetValue("code");
                SavedCompanyName = (o as SearchDataComponents.NewSearch).GetValue("name");

                // destination
                var attrDest = uploadContext.OwnerDocument.CreateAttribute("destination");
                attrDest.Value = plugin.GetDestination(documentPath);
                uploadContext.Attributes.Append(attrDest);

                // title
                var attrTitle = uploadContext.OwnerDocument.CreateAttribute("title");
                attrTitle.Value = plugin.GetDocumentTitle(documentPath);
                uploadContext.Attributes.Append(attrTitle);


                // type
                XmlAttribute attrType = uploadContext.OwnerDocument.CreateAttribute("doctype");
                attrType.Value = "may:sapDocument";
                uploadContext.Attributes.Append(attrType);

                // tags
                var xTags = uploadContext.OwnerDocument.CreateElement("tags");
                // With no context set, GetTags also creates any new tags on the server before
                // returning them.
                var tags = GetTags();

                if (tags!=null && tags.Length>0)
                {
                    foreach (var tag in tags)
                    {
                        var xTag = uploadContext.OwnerDocument.CreateElement("tag");

                        var attrName = uploadContext.OwnerDocument.CreateAttribute("name");
                        attrName.Value = tag.name;
                        xTag.Attributes.Append(attrName);

                        var attrUuid = uploadContext.OwnerDocument.CreateAttribute("uuid");
                        attrUuid.Value = tag.nodeRef;
                        xTag.Attributes.Append(attrUuid);

                        xTags.AppendChild(xTag);
                    }
                }
                uploadContext.AppendChild(xTags);


                // metadatas
                var xMetadatas = uploadContext.OwnerDocument.CreateElement("metadatas");
                var metadatas = GetMetadata();
                foreach (var metadata in metadatas)
                {
                    // A field with a null Value throws here. The finally block still clears the
                    // guard, but SavedShortKey and SavedCompanyName stay set.
                    string value = metadata.Value.ToString();
                    // Only a field whose Name is exactly "recordAmount" is changed; for example,
                    // "12,50" becomes "12.50".
                    if (metadata.Name == "recordAmount")
                        value = value.Replace(",", ".");

                    var xMetadata = uploadContext.OwnerDocument.CreateElement("metadata");

                    var attrMetadataName = uploadContext.OwnerDocument.CreateAttribute("name");
                    attrMetadataName.Value = metadata.Name;
                    xMetadata.Attributes.Append(attrMetadataName);

                    var attrMetadataValue = uploadContext.OwnerDocument.CreateAttribute("value");
                    attrMetadataValue.Value = value;
                    xMetadata.Attributes.Append(attrMetadataValue);

                    var attrMetadataModel = uploadContext.OwnerDocument.CreateAttribute("model");
                    attrMetadataModel.Value = metadata.Model;
                    xMetadata.Attributes.Append(attrMetadataModel);

                    xMetadatas.AppendChild(xMetadata);
                }
                uploadContext.AppendChild(xMetadatas);

                SavedShortKey = null;
                SavedCompanyName = null;
            }
            finally
            {
                disableEvent = false;
            }
        }

        /// <summary>
        /// Returns the id from the upload, or "!" followed by the exception message when any step
        /// fails. Storing the context in the field lets the getters read from it during the upload,
        /// and it is cleared again before returning.
        /// </summary>
        public string Upload(XmlElement uploadContext)
        {
            newDocument = true;
            this.uploadContext = uploadContext;
            string fileName = "";
            string id = "";
            disableEvent = true; 
            try
            {
                string path = plugin.DocumentPath;

                string name = TrimForbidden(plugin.GetDocumentTitle(System.IO.Path.GetFileNameWithoutExtension(path)));
                // The copy is named after the document title in the temp folder and keeps the
                // original extension. For example, scan.pdf titled "ERG 42" becomes "<temp>ERG
                // 42.pdf". GetTempPath already ends with a separator.
                fileName = System.IO.Path.GetTempPath() + name + System.IO.Path.GetExtension(path);

                if (fileName != path)
                {
                    // File.Copy does not overwrite, so an old copy is removed first. If that
                    // delete fails, the dialog shows and Copy then throws into the outer catch.
                    if (System.IO.File.Exists(fileName))
                    {
                        try
                        {
                            System.IO.File.Delete(fileName);
                        }
                        catch (Exception ex)
                        {
                            Utils.DisplayError("", ex);
                        }
                    }
                    System.IO.File.Copy(path, fileName);
                }

                //overwrite Metadaten from Webevent
                string doctype="";
                // With a context, doctype and every other value come from the XML. Without one,
                // the supplier is saved from the search control, its name is written to the
                // plugin, and the copy is prepared before upload.
                if (uploadContext != null)
                {
                    doctype = uploadContext.Attributes["doctype"].Value;
                   
                }
                else
                {
                    object o = metadataControl.GetMetadata("may:supplierNumber").CustomControl;
                    SavedShortKey = (o as SearchDataComponents.NewSearch).GetValue("code");
                    SavedCompanyName = (o as SearchDataComponents.NewSearch).GetValue("name");
                    plugin.SetMetadataValue("may:supplierName", SavedCompanyName);
                    
                    plugin.PrepareDocument(fileName, null);
                    doctype = "may:sapDocument";
                }

                

                id = AlfrescoUpload.UploadDocument(plugin, alf, fileName, doctype);

                System.IO.File.Delete(fileName);
                SavedShortKey = null;
                SavedCompanyName = null;
            }
            catch (Exception ex)
            {
                id = "!" + ex.Message;
                // A failed upload removes its temp copy too, but never the document itself; a
                // copy that cannot be removed stays.
                try
                {
                    if (fileName.Length > 0 && fileName != plugin.DocumentPath)
                        System.IO.File.Delete(fileName);
                }
                catch (Exception)
                {
                }
            }
            // Both the success path and the error path reach this reset.
            disableEvent = false;
            this.uploadContext = null;

            return id;

        }

        public void ClearFields()
        {
            metadataControl.ClearFields();
            Title = "";
            tagsControl.Clear();
        }

        public void ClearTags()
        {
            tagsControl.Clear();
            tagsControl.LoadTags(alf, false);
        }
        
        public void AddNamespace(string prefix, string uri)
        {
            metadataControl.AddNamespace(prefix, uri);
        }

        /// <summary>
        /// In context mode, rebuilds the tags from the tag elements of the tags child; a context
        /// without a tags child throws. Otherwise, each new tag from the control is first created
        /// on the server and gets its nodeRef, formed from the workspace prefix and the returned
        /// id. The control's current tags are then collected, and the new tags are handed back to
        /// the control.
        /// </summary>
        public AlfrescoNetClient.ObjectTag[] GetTags()
        {
            if (uploadContext != null)
            {
                List<AlfrescoNetClient.ObjectTag> tags=new List<AlfrescoNetClient.ObjectTag>();
                if (uploadContext["tags"].ChildNodes.Count>0)
                {
                    foreach (XmlElement c in uploadContext["tags"].ChildNodes)
                    {
                        tags.Add(new AlfrescoNetClient.ObjectTag(c.Attributes["name"].Value, c.Attributes["uuid"].Value));
                    }
                }
                return tags.ToArray();
            }
            else
            {

                List<AlfrescoNetClient.ObjectTag> tags = new List<AlfrescoNetClient.ObjectTag>();
                var newTags = tagsControl.GetNewTags();
                if (newTags != null && newTags.Length > 0)
                {
                    foreach (var tag in newTags)
                    {
                        tag.nodeRef = @"workspace://SpacesStore/" + alf.CreateTag(tag.name);
                    }
                }

                foreach (var tag in tagsControl.GetTags())
                {
                    tags.Add(tag);
                }

                tagsControl.LoadNewTags(alf, newTags);

                return tags.ToArray();
            }
        }

        /// <summary>
        /// documentPath is not used. A context overwrites Title, and the new value stays after the
        /// context is cleared.
        /// </summary>
        public string GetDocumentTitle(string documentPath)
        {
            if (uploadContext != null)
            {
                this.Title = uploadContext.Attributes["title"].Value;
            }

            return this.Title;
        }

        /// <summary>
        /// In context mode, each child of metadatas must be an element with name, value and model
        /// attributes; otherwise this throws.
        /// </summary>
        public AlfrescoNetClient.MetaData[] GetMetadata()
        {
            if (uploadContext != null)
            {
                List<AlfrescoNetClient.MetaData> metadatas = new List<AlfrescoNetClient.MetaData>();
                foreach (XmlNode c in uploadContext["metadatas"].ChildNodes)
                {
                    var xmlE = (c as XmlElement);

                    metadatas.Add(new AlfrescoNetClient.MetaData(xmlE.Attributes["name"].Value, xmlE.Attributes["value"].Value, xmlE.Attributes["model"].Value));
                }
                return metadatas.ToArray();
            }
            else
            {
                return metadataControl.GetMetadata();
            }
        }

        public Metadata GetMetadata(string name)
        {
            return metadataControl.GetMetadata(name);
        }

        #endregion

        /// <summary>
        /// After GetDestination or Upload has set newDocument, the next check first runs Shown,
        /// which resets the record id and title, and only then validates the mandatory fields.
        /// </summary>
        public bool CheckMandatory()
        {
            if (newDocument)
            {
                Shown();
                newDocument = false;
            }
            return metadataControl.CheckMandatory();
         }

        public void End()
        {
            return;
        }

        #region Designer code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Disposes the designer's component container, when one exists, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components!=null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private MetadataControl metadataControl;
        private System.Windows.Forms.ToolStrip toolStripRefresh;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefreshCache;

        /// <summary>
        /// Wires TagsControl.RefreshTags, MetadataControl.MetadataChanged and the refresh button's
        /// Click to their handlers; layout and images come from the control's resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UI));
            this.panel = new System.Windows.Forms.Panel();
            this.lblTags = new System.Windows.Forms.Label();
            this.tagsControl = new PluginInterface.TagsControl();
            this.toolStripRefresh = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonRefreshCache = new System.Windows.Forms.ToolStripButton();
            this.metadataControl = new MetadataControl();
            this.panel.SuspendLayout();
            this.toolStripRefresh.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Controls.Add(this.lblTags);
            this.panel.Controls.Add(this.tagsControl);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // lblTags
            // 
            resources.ApplyResources(this.lblTags, "lblTags");
            this.lblTags.Name = "lblTags";
            // 
            // tagsControl
            // 
            resources.ApplyResources(this.tagsControl, "tagsControl");
            this.tagsControl.Name = "tagsControl";
            this.tagsControl.RefreshTags += new PluginInterface.TagsControl.RefreshTagsDelegate(this.tagsControl_RefreshTags);
            // 
            // toolStripRefresh
            // 
            resources.ApplyResources(this.toolStripRefresh, "toolStripRefresh");
            this.toolStripRefresh.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripRefresh.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonRefreshCache});
            this.toolStripRefresh.Name = "toolStripRefresh";
            // 
            // toolStripButtonRefreshCache
            // 
            this.toolStripButtonRefreshCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonRefreshCache, "toolStripButtonRefreshCache");
            this.toolStripButtonRefreshCache.Margin = new System.Windows.Forms.Padding(0);
            this.toolStripButtonRefreshCache.Name = "toolStripButtonRefreshCache";
            this.toolStripButtonRefreshCache.Click += new System.EventHandler(this.toolStripButtonRefreshCache_Click);
            // 
            // metadataControl
            // 
            resources.ApplyResources(this.metadataControl, "metadataControl");
            this.metadataControl.Name = "metadataControl";
            this.metadataControl.MetadataChanged += new MetadataControl.MetadataChangedDelegate(this.metadataControl_MetadataChanged);
            // 
            // UI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripRefresh);
            this.Controls.Add(this.metadataControl);
            this.Controls.Add(this.panel);
            this.Name = "UI";
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.toolStripRefresh.ResumeLayout(false);
            this.toolStripRefresh.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
