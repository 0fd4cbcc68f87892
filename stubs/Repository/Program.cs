// Stand-in for the document repository server: an HttpListener on a loopback prefix that
// answers the plug-in's form definition request and the client stand-in's own requests for
// tags, categories and uploads, keeping everything in a store folder.
//
// Repository.exe [prefix] [store folder] [user] [password]
//   defaults: http://127.0.0.1:8080/  the store folder beside this file  admin  admin
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Repository
{
    class Program
    {
        static string store;
        static string credentials;

        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            store = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "store"));
            credentials = (args.Length > 2 ? args[2] : "admin") + ":" + (args.Length > 3 ? args[3] : "admin");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Repository stand-in on " + prefix + ", store " + store);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    Answer(context.Response, 500, new JObject { ["message"] = ex.Message });
                }
            }
        }

        static void Answer(HttpListenerResponse response, int status, JToken body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string auth = request.Headers["Authorization"];
            if (auth == null || auth != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)))
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"repository\"");
                Answer(response, 401, new JObject { ["message"] = "Unauthorized" });
                return;
            }
            JObject body = null;
            if (request.HttpMethod == "POST")
            {
                try
                {
                    using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd(), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    }
                }
                catch (JsonException)
                {
                    Answer(response, 400, new JObject { ["message"] = "The body is not a JSON object" });
                    return;
                }
            }
            string route = request.HttpMethod + " " + request.Url.AbsolutePath;
            Console.WriteLine(route);
            switch (route)
            {
                case "POST /alfresco/service/api/formdefinitions":
                    FormDefinition(response, body);
                    break;
                case "GET /alfresco/api/tags":
                    Answer(response, 200, new JArray(Load("tags.xml").DocumentElement.ChildNodes.OfType<XmlElement>()
                        .Select(t => new JObject { ["id"] = t.GetAttribute("id"), ["name"] = t.GetAttribute("name") })));
                    break;
                case "POST /alfresco/api/tags":
                    Answer(response, 200, new JObject { ["id"] = CreateTag((string)body["name"]) });
                    break;
                case "GET /alfresco/api/categories":
                    XmlElement category = FindCategory(request.QueryString["path"]);
                    if (category == null)
                    {
                        Answer(response, 404, new JObject { ["message"] = "No such category" });
                    }
                    else
                    {
                        Answer(response, 200, Category(category));
                    }
                    break;
                case "POST /alfresco/api/categories":
                    AddCategory(response, body);
                    break;
                case "POST /alfresco/api/documents":
                    Upload(response, body);
                    break;
                default:
                    Answer(response, 404, new JObject { ["message"] = "Unknown path " + request.Url.AbsolutePath });
                    break;
            }
        }

        static XmlDocument Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(store, file));
            return doc;
        }

        /// <summary>
        /// The fields of the type named by itemId, from the content model.
        /// </summary>
        static void FormDefinition(HttpListenerResponse response, JObject body)
        {
            // Only itemId is read, so the item kind is ignored; Alfresco's form definition service
            // takes both itemKind and itemId. Only property fields are emitted, while Alfresco
            // also lists associations.
            string itemId = (string)body["itemId"];
            XmlElement type = Load("model.xml").DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(t => t.GetAttribute("name") == itemId);
            if (type == null)
            {
                Answer(response, 404, new JObject { ["message"] = "Unknown type " + itemId });
                return;
            }
            JArray fields = new JArray();
            foreach (XmlElement p in type.GetElementsByTagName("property"))
            {
                JObject field = new JObject
                {
                    ["type"] = "property",
                    ["name"] = p.GetAttribute("name"),
                    ["label"] = p.GetAttribute("label"),
                    ["dataType"] = p.GetAttribute("dataType"),
                    ["mandatory"] = p.GetAttribute("mandatory") == "true"
                };
                if (p.HasAttribute("default"))
                {
                    field["defaultValue"] = p.GetAttribute("default");
                }
                XmlElement constraint = p["constraint"];
                if (constraint != null)
                {
                    field["constraints"] = new JObject
                    {
                        ["type"] = "LIST",
                        ["parameters"] = new JObject
                        {
                            ["sorted"] = constraint.GetAttribute("sorted") == "true",
                            ["allowedValues"] = new JArray(constraint.ChildNodes.OfType<XmlElement>().Select(v => v.InnerText))
                        }
                    };
                }
                fields.Add(field);
            }
            Answer(response, 200, new JObject { ["data"] = new JObject { ["item"] = itemId, ["definition"] = new JObject { ["fields"] = fields } } });
        }

        static string CreateTag(string name)
        {
            XmlDocument doc = Load("tags.xml");
            XmlElement tag = doc.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(t => t.GetAttribute("name") == name);
            if (tag == null)
            {
                tag = doc.CreateElement("tag");
                tag.SetAttribute("id", Guid.NewGuid().ToString());
                tag.SetAttribute("name", name);
                doc.DocumentElement.AppendChild(tag);
                doc.Save(Path.Combine(store, "tags.xml"));
            }
            return tag.GetAttribute("id");
        }

        /// <summary>
        /// Finds a category by a path such as /cm:generalclassifiable/cm:Regions; the prefix of
        /// each step is left out.
        /// </summary>
        static XmlElement FindCategory(string path)
        {
            XmlElement node = null;
            foreach (string step in (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = step.Substring(step.IndexOf(':') + 1);
                XmlElement parent = node;
                node = (parent == null ? new[] { Load("categories.xml").DocumentElement } : parent.ChildNodes.OfType<XmlElement>())
                    .FirstOrDefault(c => c.GetAttribute("name") == name);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        static JObject Category(XmlElement node)
        {
            return new JObject
            {
                ["id"] = node.GetAttribute("id"),
                ["name"] = node.GetAttribute("name"),
                ["description"] = node.GetAttribute("description"),
                ["children"] = new JArray(node.ChildNodes.OfType<XmlElement>().Select(Category))
            };
        }

        static void AddCategory(HttpListenerResponse response, JObject body)
        {
            XmlElement parent = FindCategory((string)body["path"]);
            if (parent == null)
            {
                Answer(response, 404, new JObject { ["message"] = "No such category" });
                return;
            }
            XmlElement child = parent.OwnerDocument.CreateElement("category");
            child.SetAttribute("id", Guid.NewGuid().ToString());
            child.SetAttribute("name", (string)body["name"]);
            child.SetAttribute("description", (string)body["description"]);
            parent.AppendChild(child);
            parent.OwnerDocument.Save(Path.Combine(store, "categories.xml"));
            Answer(response, 200, new JObject { ["id"] = child.GetAttribute("id") });
        }

        /// <summary>
        /// Stores the file under content/destination/name and, beside it as name.xml, its id,
        /// title, type, metadata and tags.
        /// </summary>
        static void Upload(HttpListenerResponse response, JObject body)
        {
            string destination = (string)body["destination"];
            string name = (string)body["name"];
            if (string.IsNullOrEmpty(destination) || string.IsNullOrEmpty(name))
            {
                Answer(response, 400, new JObject { ["message"] = "Destination and name are needed" });
                return;
            }
            string folder = Path.Combine(new[] { store, "content" }.Concat(destination.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, name), Convert.FromBase64String((string)body["content"]));

            XmlDocument doc = new XmlDocument();
            XmlElement document = doc.CreateElement("document");
            doc.AppendChild(document);
            string id = Guid.NewGuid().ToString();
            document.SetAttribute("id", id);
            document.SetAttribute("title", (string)body["title"]);
            document.SetAttribute("type", (string)body["type"]);
            foreach (JObject m in body["metadata"])
            {
                XmlElement metadata = doc.CreateElement("metadata");
                metadata.SetAttribute("name", (string)m["name"]);
                metadata.SetAttribute("model", (string)m["model"]);
                metadata.SetAttribute("value", (string)m["value"]);
                document.AppendChild(metadata);
            }
            foreach (JObject t in body["tags"])
            {
                XmlElement tag = doc.CreateElement("tag");
                tag.SetAttribute("name", (string)t["name"]);
                tag.SetAttribute("nodeRef", (string)t["nodeRef"]);
                document.AppendChild(tag);
            }
            doc.Save(Path.Combine(folder, name + ".xml"));
            Answer(response, 200, new JObject { ["id"] = id });
        }
    }
}
