/*
 * Starts and holds the plug-in for the host. The constructor reads SelleVik.settings.xml and sets
 * MetadataControl's static cache flag. Init must come next, because it registers the "cm" and
 * "may" namespaces before handing itself and the client to the UI. After that, almost every member
 * just forwards to the one UI instance. EnableUploadIntern tells the host's listeners whether all
 * mandatory fields are filled.
 */
using System;
using System.IO;
using System.Xml;
using AlfrescoNetClient;
using PluginInterface;

namespace SelleVik
{
    /// <summary>
    /// The plug-in's start: the host creates it, sets DocumentPath and calls Init. It owns the UI
    /// control, answers the host's questions from it and tells the host when Upload may be used.
    /// </summary>
    public class Plugin : SplitRenPluginInterface
    {
        public string xlsFile;
        public bool refreshTags;
        string mayNamespace;
        UI ui = new UI();

        public delegate void EnableUploadDelegate(bool enable);
        public event EnableUploadDelegate EnableUpload;

        /// <summary>
        /// Reads SelleVik.settings.xml from beside the plug-in's DLL (where it was loaded from, also
        /// when the host runs a shadow copy).
        /// </summary>
        public Plugin()
        {
            string folder = Path.GetDirectoryName(new Uri(typeof(Plugin).Assembly.CodeBase).LocalPath);
            XmlDocument settings = new XmlDocument();
            settings.Load(Path.Combine(folder, "SelleVik.settings.xml"));
            XmlElement root = settings.DocumentElement;
            // A missing settings element makes root[...] null, so the constructor throws. xlsFile
            // is resolved relative to the DLL's folder.
            xlsFile = Path.Combine(folder, root["xlsFile"].InnerText);
            // Only the exact lowercase text "true" turns a flag on; "True" or "1" leave it off.
            refreshTags = root["refreshTags"].InnerText == "true";
            // This is static, so it holds for every MetadataControl in the process, and the last
            // plug-in constructed sets it.
            MetadataControl.RefreshCacheXML = root["refreshCache"].InnerText == "true";
            mayNamespace = root["mayNamespace"].InnerText;
        }

        public UI UI
        {
            get { return ui; }
        }

        public void Init(AlfrescoNet alf)
        {
            // The namespaces must be registered before ui.Init, because only fields of registered
            // namespaces are exported.
            ui.AddNamespace("cm", "http://www.alfresco.org/model/content/1.0");
            ui.AddNamespace("may", mayNamespace);
            ui.Init(this, alf);
        }

        public void EnableUploadIntern()
        {
            // With no subscriber the check is skipped and nothing is reported.
            if (EnableUpload != null)
            {
                EnableUpload(ui.CheckMandatory());
            }
        }

        public override object GetMetadataValue(string name)
        {
            return ui.GetMetadata(name).Value;
        }

        public override void SetMetadataValue(string name, object value)
        {
            ui.GetMetadata(name).Value = value;
        }

        public override string GetDocumentTitle(string documentPath)
        {
            return ui.GetDocumentTitle(documentPath);
        }

        public override string GetDestination(string documentPath)
        {
            return ui.GetDestination(documentPath);
        }

        public override ObjectTag[] GetTags()
        {
            return ui.GetTags();
        }

        public override MetaData[] GetMetadata()
        {
            return ui.GetMetadata();
        }

        public bool CheckMandatory()
        {
            return ui.CheckMandatory();
        }

        public void ClearFields()
        {
            ui.ClearFields();
        }

        public void ClearTags()
        {
            ui.ClearTags();
        }

        public void SetValue(string value)
        {
            ui.SetValue(value);
        }

        public string Upload(XmlElement uploadContext)
        {
            // The tests expect a successful upload to return the document id. A failed one returns
            // "!" followed by a message naming the file.
            return ui.Upload(uploadContext);
        }

        public void GetUploadContext(XmlElement uploadContext)
        {
            // DocumentPath is set by the host, so it must be set before this is called.
            ui.GetUploadContext(uploadContext, DocumentPath);
        }

        public void End()
        {
            ui.End();
        }
    }
}
