/*
 * Builds a form of metadata fields from a JSON type definition and lays it out in two areas:
 * frozen fields go in rows on the control itself, and the rest go in a scrolling panel.
 * CreateMetadata fills a dictionary keyed by field name and seeded from fieldsOrder. The entries
 * are either Metadata objects built from the definition's property fields or supplied extras.
 * CreateUI then drops the keys that are still null, positions each visible field using the hidden
 * template label and text box, and relays each field's events through this control's own events.
 * CheckMandatory, ClearFields, RefreshDb, DeleteUI and the MetaData export dereference every
 * entry, so they expect CreateUI to have removed the null entries first.
 */
using AlfrescoNetClient;
using PluginInterface;
using SearchDataComponents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;


namespace SelleVik
{
    public class MetadataControl : UserControl
    {
        public static bool RefreshCacheXML
        {
            get; set;
        }

        public delegate void FreeButtonDelegate(Metadata metadata);
        /// <summary>
        /// Backing delegate for FreeButton; it is null while no handler is attached.
        /// </summary>
        FreeButtonDelegate _FreeButton;

        public event FreeButtonDelegate FreeButton
        {
            add
            {
                _FreeButton += value;
            }
            remove
            {
                _FreeButton -= value;
            }
        }

        /// <summary>
        /// Every key here comes from fieldsOrder, because CreateMetadata seeds one null entry per
        /// key and fills only slots that already exist.
        /// </summary>
        private Dictionary<string, Metadata> metadata = new Dictionary<string, Metadata>();
        /// <summary>
        /// Gives the display order and decides which field gets the first focus; CreateUI narrows
        /// it to the keys whose entry is not null.
        /// </summary>
        private string[] fieldsOrder;
        private Dictionary<string, string> lookups= new Dictionary<string, string>();
        /// <summary>
        /// Maps a name prefix such as "may" to the namespace URI used when exporting values.
        /// </summary>
        private Dictionary<string, string> namespaces = new Dictionary<string, string>();

        private IContainer components;
        private Panel panelMetadata;
        private TextBox textBoxTemplate;
        private Label labelTemplate;
        private ToolTip toolTip;

        public MetadataControl()
        {
            InitializeComponent();
       }

        /// <summary>
        /// GetMetadata returns null for an unknown name, so this expects the "may:sapDocument"
        /// field to have been built.
        /// </summary>
        public void Jump ()
        {
            Metadata metadata = this.GetMetadata("may:sapDocument");

            metadata.Focus();


        }


        public void AddNamespace(string prefix, string uri)
        {
            // Dictionary.Add throws ArgumentException for a prefix that is already registered, so
            // each prefix can be added only once.
            namespaces.Add(prefix, uri);



        }

        public void CreateUI()
        {
            // The template controls supply the column geometry: the label spans x 11 to 160 and
            // the text box starts at x 166.
            Point labelPosition = this.labelTemplate.Location;
            Point textBoxPosition = this.textBoxTemplate.Location;


            Size labelSize = this.labelTemplate.Size;

            Size textBoxSize = this.textBoxTemplate.Size;


            // y is the top of the next row and starts with an 8-pixel margin; it restarts at 8 for
            // the panel's own coordinates.
            int y = 8;


            labelTemplate.Visible = false;
            textBoxTemplate.Visible = false;

            int rowHeight = 0;

            // Keys that CreateMetadata left null have no field; they are dropped, so the others
            // are still built and checked.
            foreach (string key in fieldsOrder)
                if (metadata[key] == null)
                    metadata.Remove(key);
            // Array.FindAll returns a filtered copy, so the loops and the focus lookup below never
            // index a removed key.
            fieldsOrder = Array.FindAll(fieldsOrder, key => metadata.ContainsKey(key));

            foreach (string key in fieldsOrder)
            {
                Metadata ctrl = metadata[key];

                if (ctrl.Frozen)
                {
                    if (ctrl.Visible)
                    {

                        // The text box column ends a scroll bar's width short of the template's
                        // right edge, so the field is not covered when the panel scrolls. With a
                        // 17-pixel bar this is 166 + 125 - 17 = 274.
                        ctrl.SetPosition(labelPosition.X, labelPosition.X + labelSize.Width, textBoxPosition.X, textBoxPosition.X + textBoxSize.Width - SystemInformation.VerticalScrollBarWidth, y);

                        // A row's height is the template height plus a 6 pixel gap plus whatever
                        // the field's CreateUI returns.
                        rowHeight = textBoxSize.Height + 6 + ctrl.CreateUI(this);

                        y += rowHeight;
                    }
                    else
                    {
                        // Hidden fields still build their UI and get their events wired, but they
                        // take no row, so y is unchanged.
                        ctrl.CreateUI(this);

                    }
                    ctrl.ValueChanged += m_ValueChanged;
                    ctrl.Search += m_Search;
                    ctrl.FreeButtonPressed += m_FreeButtonPressed;
                }

            }

            // The frozen fields take the rows above the scrolling panel, so the panel, which fills
            // the control, moves down by their total height y and shrinks by the same amount. With
            // two frozen rows of 40 pixels each, y goes from 8 to 88, and the panel starts 88
            // pixels lower and is 88 pixels shorter.
            this.Padding = new Padding(0, y, 0, 0);

            y = 8;

            foreach (string key in fieldsOrder)
            {
                Metadata ctrl = metadata[key];

                if (!ctrl.Frozen)
                {
                    if (ctrl.Visible)
                    {

                        ctrl.SetPosition(labelPosition.X, labelPosition.X + labelSize.Width, textBoxPosition.X, textBoxPosition.X + textBoxSize.Width - SystemInformation.VerticalScrollBarWidth, y);

                        // If CreateUI returns 0, each row is 20 + 6 = 26 pixels, so the third
                        // visible row starts at 8 + 52 = 60.
                        y += textBoxSize.Height + 6 + ctrl.CreateUI(panelMetadata);
                    }
                    else
                    {
                        ctrl.CreateUI(panelMetadata);

                    }

                    ctrl.ValueChanged += m_ValueChanged;
                    ctrl.Search += m_Search;
                    ctrl.FreeButtonPressed += m_FreeButtonPressed;
                }
            }

            // An AutoScroll panel scrolls far enough to show all its children, so this 8 by 8
            // panel at the final y keeps an 8-pixel margin below the last field.
            Panel bottomImage = new Panel();

            bottomImage.Location = new Point(labelPosition.X, y);
            bottomImage.Size = new Size(8, 8);

            panelMetadata.Controls.Add(bottomImage);

            // Fields are added to their host only after every one has been positioned, and only if
            // visible.
            for (int i = 0; i < fieldsOrder.Length; i++)
            {
                Metadata ctrl = metadata[fieldsOrder[i]];

                if (ctrl.Visible)
                {
                    ctrl.AddToHost();

                }
            }

            // Returns the panel to the top after fields have been added to it.
            this.panelMetadata.AutoScrollPosition = new Point(0, 0);

            // fieldsOrder[0] gets the focus even when it is hidden.
            if (fieldsOrder.Length > 0)
            {
                Metadata mtd = metadata[fieldsOrder[0]];

                mtd.Focus();
            }



        }

        public void RefreshDb()
        {
            // Each field refreshes itself; entries are visited in dictionary order, not in
            // fieldsOrder.
            foreach (Metadata value in metadata.Values)
            {
                value.RefreshDb();
            }

        }

        void m_GetCats(Metadata metadata)
        {
        }

        public delegate void SearchButtonDelegate(string name);




        /// <summary>
        /// Passes the field whose free button was pressed on to FreeButton subscribers; with none
        /// attached, nothing happens.
        /// </summary>
        void m_FreeButtonPressed(Metadata metadata)
        {
            if (_FreeButton != null)
            {
                _FreeButton(metadata);

            }
        }

        /// <summary>
        /// Passes the search name on to SearchButton subscribers; with none attached, nothing
        /// happens.
        /// </summary>
        void m_Search(string name)
        {
            if (SearchButton != null)
            {
                SearchButton(name);
            }
        }

        public delegate void MetadataChangedDelegate(string name);
        MetadataChangedDelegate _MetadataChanged;

        public event MetadataChangedDelegate MetadataChanged
        {
            add
            {
                _MetadataChanged += value;
            }
            remove
            {
                _MetadataChanged -= value;
            }
        }

        public event SearchButtonDelegate SearchButton;

        /// <summary>
        /// Turns a field's value change into MetadataChanged, carrying the name the field reported.
        /// </summary>
        void m_ValueChanged(string name)
        {

            if(_MetadataChanged != null)
            {
                _MetadataChanged(name);
                              
            }
        }

        /// <summary>
        /// Returns null instead of throwing for a name that was never built or was dropped by
        /// CreateUI.
        /// </summary>
        public Metadata GetMetadata(string name)
        {
            if (metadata.ContainsKey(name))
            {
                return metadata[name];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Only detaches the fields from their hosts; the entries stay in the dictionary, so their
        /// values remain readable.
        /// </summary>
        public void DeleteUI()
        {
            foreach (Metadata value in metadata.Values)
            {
                value.RemoveFromHost();
            }

            this.panelMetadata.AutoScrollPosition = new Point(0, 0);
        }

        public void CreateMetadata(Plugin plugin, AlfrescoNet alf, string json, string[] fieldsOrder, Metadata[] additionalMetadata, Dictionary<string, string> lookups)
        {
            // The caller's array is stored as given; CreateUI later replaces it with a filtered
            // copy rather than changing it.
            this.fieldsOrder = fieldsOrder;

            foreach (string order in fieldsOrder)
            {
                // The null placeholders mark which names are wanted, and the indexer assignment
                // collapses duplicate names into one entry.
                metadata[order] = null;
            }



            // Newtonsoft maps JSON object properties to child elements and each item of an array
            // property to a repeated element with the array's name. So each item of "fields"
            // becomes its own "fields" element.
            XmlDocument doc = JsonConvert.DeserializeXmlNode(json);

            XmlElement root = doc.DocumentElement;

            XmlElement definition = root["definition"];

            // Without a definition, every entry stays null and CreateUI drops them all.
            if (definition == null)
            {
                return;
            }

            // Extras only fill slots named in fieldsOrder; a definition field with the same name
            // replaces them below.
            foreach (Metadata metadata in additionalMetadata)
            {
                if (this.metadata.ContainsKey(metadata.Name))
                {
                    this.metadata[metadata.Name] = metadata;
                }
            }

            // A field is built only if it is a "fields" element, has type "property", has one of
            // the five listed data types, and has a name found in fieldsOrder.
            foreach (XmlNode field in definition.ChildNodes)
            {
                if (field.GetType() != typeof(XmlElement))
                {
                    continue;
                }

                if (field.Name != "fields")
                {
                    continue;
                }

                XmlElement type = field["type"];

                if (type == null)
                {

                    continue;
                }

                if (type.InnerText != "property")
                {
                    continue;
                }

                XmlElement dataType = field["dataType"];

                if (dataType == null)
                {
                    continue;
                }

                string dataTypeValue = dataType.InnerText;

                if (dataTypeValue != "text" && dataTypeValue != "LIST" && dataTypeValue != "boolean" && dataTypeValue != "date" && dataTypeValue != "double")
                {
                    continue;
                }

                // A field without a name element gets the empty name, which survives only if
                // fieldsOrder contains an empty key.
                string name = "";

                XmlElement xmlName = field["name"];
                if (xmlName != null)
                {
                    name = xmlName.InnerText;
                }

                if (!this.metadata.ContainsKey(name))
                {
                    continue;
                }

                // Text is the default. The five accepted data type strings are distinct, so at
                // most one of the checks below changes it.
                Metadata.Type controlType = Metadata.Type.text;

                if (dataTypeValue == "LIST")
                {
                    controlType = Metadata.Type.list;
                }
                if (dataTypeValue == "boolean")
                {
                    controlType = Metadata.Type.boolean;
                }
                if (dataTypeValue == "date")
                {
                    controlType = Metadata.Type.date;
                }
                if(dataTypeValue == "double")
                {
                    controlType = Metadata.Type.number;
                }

                string alfLabel = "";

                XmlElement label = field["label"];

                if (label != null)
                {
                    alfLabel = label.InnerText;
                }

                XmlElement description = field["description"];

                if (description != null)
                {
                    string alfDescription = description.InnerText;
                }

                // Only the exact text "true" makes a field mandatory.
                bool mandatory = false;

                XmlElement mandElem = field["mandatory"];

                if (mandElem != null)
                {
                    mandatory = mandElem.InnerText == "true";
                }



                string defaultValue = "";

                XmlElement deflt = field["defaultValue"];

                if (deflt != null)
                {
                    defaultValue = deflt.InnerText;
                }

                List<string> items = new List<string>();

                bool sorted = false;

                XmlElement constraints = field["constraints"];

                if (constraints != null)
                {
                    XmlElement type1 = constraints["type"];

                    if (type1 != null)
                    {
                        if (type1.InnerText == "LIST")
                        {
                            XmlElement parameters = constraints["parameters"];

                            if (parameters != null)
                            {

                                // A LIST constraint with parameters makes the field a list even
                                // when its data type is text or another type.
                                controlType = Metadata.Type.list;

                                XmlElement sort = parameters["sorted"];

                                foreach (XmlNode node in parameters.ChildNodes)
                                {
                                    if (node.GetType() != typeof(XmlElement))
                                    {
                                        continue;
                                    }

                                    if (node.Name == "sorted" && node.InnerText == "true")
                                    {
                                        sorted = true;
                                    }


                                    if (node.Name == "allowedValues")
                                    {

                                        // Only the part before the first '|' is kept, so
                                        // "A1|Alpha" adds "A1". Values with no '|' or a leading
                                        // '|' are not added.
                                        string value = node.InnerText;
                                        int index = value.IndexOf('|');
                                        if (index > 0)
                                        {
                                            value = value.Substring(0, index);
                                            items.Add(value);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                // The sort runs once after all allowed values are collected and uses the default
                // string comparison.
                if (sorted && items != null)
                {
                    items.Sort();
                }

                // The selector is the list of choices, or null when there are none.
                object selector = items.Count > 0 ? items.ToArray() : null;

                // A lookup entry for the name overrides any list constraint, and the lookup string
                // becomes the selector.
                if (lookups.ContainsKey(name))
                {
                    controlType = Metadata.Type.lookup;
                    selector = lookups[name];
                }

                Metadata newMetadata = new Metadata(plugin, alf, name, alfLabel, controlType, mandatory, selector, false, false, defaultValue, true);

                this.metadata[name] = newMetadata;
            }
        }

        public bool CheckMandatory()
        {
            // Hidden fields are checked too. A value counts as empty only when it is null or its
            // text is empty, so a number 0 or false passes.
            foreach (string key in metadata.Keys)
            {
                Metadata meta = metadata[key];

                if (meta.Mandatory)
                {
                    if (meta.Value == null || meta.Value.ToString().Length == 0)
                    {
                        return false;
                    }
                }

            }

            return true;
        }

        public MetaData[] GetMetadata()
        {
            List<MetaData> result = new List<MetaData>();

            foreach (string key in metadata.Keys)
            {
                // Only names with exactly one colon and a registered prefix are exported. For
                // example, "may:sapDocument" gives local name "sapDocument" with the URI
                // registered for "may". Other names are left out.
                string[] values = key.Split(new char[] { ':' });

                Object mdValue = metadata[key].Value;



                if (values.Length == 2 && this.namespaces.ContainsKey(values[0]))
                {
                    if(key == "may:supplierNumber")
                    {
                        // For the supplier number, the exported value is the custom control's
                        // "code" value, so that control is expected to be a NewSearch.
                        object ctrl = metadata[key].CustomControl;

                        mdValue = (ctrl as NewSearch).GetValue("code");
                    }

                    result.Add(new MetaData(values[1], mdValue, this.namespaces[values[0]]));


                }
            }

            return result.ToArray();
        }

        internal void ClearFields()
        {
            foreach(string key in metadata.Keys)
            {
                Metadata meta = metadata[key];

                // The key is cleared for every field before its value is reset by type.
                meta.Key = "";

                if(meta.MetaType == Metadata.Type.boolean)
                {
                    meta.Value = false;
                }
                else if(meta.MetaType == Metadata.Type.date)
                {
                    // The date that clearing sets depends on ValueType: "empty" gives no date (the
                    // OLE Automation base date, 0.0, shown blank), "1year" gives now plus one year,
                    // and anything else gives now.
                    if(meta.ValueType == "empty")
                    {
                        meta.Value = null;
                    }
                    else if(meta.ValueType == "1year")
                    {
                        meta.Value = DateTime.Now.AddYears(1);
                    }
                    else
                    {
                        meta.Value = DateTime.Now;
                    }
                }
                else if(meta.MetaType == Metadata.Type.number)
                {
                    // Numbers are reset to a boxed int 0.
                    meta.Value = 0;
                }
                else
                {
                    meta.Value = "";
                }

            }
        }

        public void ReplaceSelection(string value)
        {
            // Applies to each field that reports focus; if none does, nothing changes.
            foreach (Metadata metadata in this.metadata.Values)
            {
                if (metadata.HasFocus())
                {
                    metadata.ReplaceSelection(value);
                }
            }
        }

        /// <summary>
        /// Sets the value as a string on each field that reports focus; if none does, nothing
        /// changes.
        /// </summary>
        public void SetValue(string value)
        {
            foreach (Metadata metadata in this.metadata.Values)
            {
                if (metadata.HasFocus())
                {
                    metadata.Value = value;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The panel docks to Fill, so the Padding set in CreateUI shifts it below the frozen rows.
        /// The template label and text box are the controls whose positions CreateUI reads.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panelMetadata = new Panel();
            this.textBoxTemplate = new TextBox();
            this.labelTemplate = new Label();
            this.toolTip = new ToolTip(this.components);
            this.panelMetadata.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMetadata
            // 
            this.panelMetadata.AutoScroll = true;
            this.panelMetadata.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelMetadata.BorderStyle = BorderStyle.FixedSingle;
            this.panelMetadata.Controls.Add(this.textBoxTemplate);
            this.panelMetadata.Controls.Add(this.labelTemplate);
            this.panelMetadata.Dock = DockStyle.Fill;
            this.panelMetadata.Location = new Point(0, 0);
            this.panelMetadata.Name = "panelMetadata";
            this.panelMetadata.Size = new Size(304, 261);
            this.panelMetadata.TabIndex = 0;
            // 
            // textBoxTemplate
            // 
            this.textBoxTemplate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxTemplate.Location = new Point(166, 18);
            this.textBoxTemplate.Name = "textBoxTemplate";
            this.textBoxTemplate.Size = new Size(125, 20);
            this.textBoxTemplate.TabIndex = 1;
            // 
            // labelTemplate
            // 
            this.labelTemplate.BorderStyle = BorderStyle.FixedSingle;
            this.labelTemplate.Location = new Point(11, 20);
            this.labelTemplate.Name = "labelTemplate";
            this.labelTemplate.Size = new Size(149, 20);
            this.labelTemplate.TabIndex = 0;
            this.labelTemplate.Text = "label1";
            // 
            // MetadataControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelMetadata);
            this.Name = "MetadataControl";
            this.Size = new Size(304, 261);
            this.panelMetadata.ResumeLayout(false);
            this.panelMetadata.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
