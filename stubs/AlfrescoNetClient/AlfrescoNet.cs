// Stand-in for the document repository's .NET client library: only the members that the
// plug-in and the host's plug-in library call. It talks HTTP with Basic authentication to the
// repository stand-in in stubs/Repository.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Alfresco.WebServices
{
    public class Reference
    {
        public string uuid;
    }
}

namespace AlfrescoNetClient
{
    public class AlfrescoNet
    {
        public AlfrescoNet(string endPoint, string userName, string password)
        {
            EndPoint = endPoint;
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// The repository's API address, such as http://127.0.0.1:8080/alfresco/api.
        /// </summary>
        public string EndPoint { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// Sends a request below EndPoint; a body makes it a POST. The answer is parsed as JSON.
        /// </summary>
        JToken Send(string path, JObject body)
        {
            using (WebClient client = new WebClient())
            {
                client.Credentials = new NetworkCredential(UserName, Password);
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string url = EndPoint.TrimEnd('/') + path;
                string answer = body == null ? client.DownloadString(url) : client.UploadString(url, body.ToString());
                return JToken.Parse(answer);
            }
        }

        /// <summary>
        /// The category at a path such as /cm:generalclassifiable/cm:Regions, with its children,
        /// or null when there is none.
        /// </summary>
        public CategoryNode CategoryFromPath(string path)
        {
            try
            {
                return new CategoryNode((JObject)Send("/categories?path=" + Uri.EscapeDataString(path), null));
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a category under the one at path and returns its id.
        /// </summary>
        public string AddCategory(string path, string name, string description)
        {
            JObject body = new JObject { ["path"] = path, ["name"] = name, ["description"] = description };
            return (string)Send("/categories", body)["id"];
        }

        public ObjectTag[] GetTags()
        {
            List<ObjectTag> tags = new List<ObjectTag>();
            foreach (JToken tag in Send("/tags", null))
            {
                tags.Add(new ObjectTag((string)tag["name"], "workspace://SpacesStore/" + (string)tag["id"]));
            }
            return tags.ToArray();
        }

        /// <summary>
        /// Creates the tag, or finds the one of that name, and returns its id.
        /// </summary>
        public string CreateTag(string name)
        {
            return (string)Send("/tags", new JObject { ["name"] = name })["id"];
        }

        /// <summary>
        /// Uploads a file into the destination folder path, under its own file name, with its
        /// title, type, metadata and tags. Returns the new document's id.
        /// </summary>
        public string UploadDocument(string fileName, string destination, string title, string type, MetaData[] metadata, ObjectTag[] tags)
        {
            JArray properties = new JArray();
            foreach (MetaData m in metadata)
            {
                properties.Add(new JObject { ["name"] = m.Name, ["model"] = m.Model, ["value"] = Convert.ToString(m.Value, CultureInfo.InvariantCulture) });
            }
            JArray tagList = new JArray();
            foreach (ObjectTag t in tags)
            {
                tagList.Add(new JObject { ["name"] = t.name, ["nodeRef"] = t.nodeRef });
            }
            JObject body = new JObject
            {
                ["destination"] = destination,
                ["name"] = Path.GetFileName(fileName),
                ["title"] = title,
                ["type"] = type,
                ["metadata"] = properties,
                ["tags"] = tagList,
                ["content"] = Convert.ToBase64String(File.ReadAllBytes(fileName))
            };
            return (string)Send("/documents", body)["id"];
        }
    }

    public class CategoryNode
    {
        public Alfresco.WebServices.Reference reference = new Alfresco.WebServices.Reference();
        public string name;
        public string description;
        CategoryNode[] children;

        internal CategoryNode(JObject node)
        {
            reference.uuid = (string)node["id"];
            name = (string)node["name"];
            description = (string)node["description"];
            List<CategoryNode> list = new List<CategoryNode>();
            foreach (JObject child in node["children"])
            {
                list.Add(new CategoryNode(child));
            }
            children = list.ToArray();
        }

        public CategoryNode[] GetSubCategories()
        {
            return children;
        }
    }

    public class ObjectTag
    {
        public string name;
        public string nodeRef;

        public ObjectTag(string name, string nodeRef)
        {
            this.name = name;
            this.nodeRef = nodeRef;
        }
    }

    public class MetaData
    {
        public MetaData(string name, object value, string model)
        {
            Name = name;
            Value = value;
            Model = model;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
        public string Model { get; private set; }
    }
}
