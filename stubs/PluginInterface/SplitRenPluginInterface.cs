// Stand-in for the host program's plug-in base class and its upload step: only the members
// that the plug-in and the host stand-in call.
using System;
using AlfrescoNetClient;

namespace PluginInterface
{
    /// <summary>
    /// Base class of the host's plug-ins. The host sets DocumentPath; the plug-in answers the rest.
    /// </summary>
    public abstract class SplitRenPluginInterface
    {
        public string DocumentPath { get; set; }

        public abstract object GetMetadataValue(string name);
        public abstract void SetMetadataValue(string name, object value);
        public abstract string GetDocumentTitle(string documentPath);
        public abstract string GetDestination(string documentPath);
        public abstract ObjectTag[] GetTags();
        public abstract MetaData[] GetMetadata();

        /// <summary>
        /// The host's own step on the file before an upload. This stand-in leaves the file as it is.
        /// </summary>
        public virtual void PrepareDocument(string fileName, object options)
        {
        }
    }

    public static class AlfrescoUpload
    {
        /// <summary>
        /// Uploads fileName with the destination, title, tags and metadata that the plug-in gives
        /// and returns the new id. A failure throws.
        /// </summary>
        public static string UploadDocument(SplitRenPluginInterface plugin, AlfrescoNet alf, string fileName, string doctype)
        {
            string path = plugin.DocumentPath;
            string destination = plugin.GetDestination(path);
            string title = plugin.GetDocumentTitle(path);
            return alf.UploadDocument(fileName, destination, title, doctype, plugin.GetMetadata(), plugin.GetTags());
        }
    }
}
