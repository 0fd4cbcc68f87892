/*
 * Builds and runs one metadata field of an editing form: a label, an input control picked from the
 * field's Type and constraints, and an optional button, all laid out on a host control in fixed
 * columns. Callers set the columns with SetPosition, build the controls with CreateUI and then
 * place them with AddToHost. Value reads and writes the field in a shape that depends on its type,
 * and every change passes through Changed, which raises ValueChanged and recolours the label of a
 * mandatory field. Category lookups take their choices from a per-user registry cache, or from the
 * server client when the cache does not match, and a dialog lets the user pick categories. Table
 * and sugar lookups use a NewSearch control that is filled from a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using SearchDataComponents;
using PluginInterface;
using Microsoft.Win32;
using Alfresco.WebServices;

namespace SelleVik
{
    /// <summary>
    /// Holds the state of one field and owns its label, input control, optional button and tooltip.
    /// Dispose and RemoveFromHost take these off the host and release them.
    /// </summary>
    public class Metadata : IDisposable
    {
        #region Properties
        /// <summary>
        /// given to this metadata UI control for informing the host window
        /// when free button is pressed
        /// </summary>
        Plugin plugin;

        /// <summary>
        /// isLinked and key together decide whether the button is enabled; see EnableButton.
        /// </summary>
        private bool isLinked = false;
        string key = "";

        /// <summary>
        /// Whether the metadata UI control is linked to a lookup record key metadata
        /// </summary>
        public bool IsLinked
        {
            get { return isLinked; }
            set
            {
                isLinked = value;
                EnableButton();
            }
        }

        /// <summary>
        /// Enables the button when the field is not linked, or when it is linked and Key is not
        /// empty. For example, IsLinked true with Key "" disables it. Once DisableButton has run,
        /// the button is left as it is, and without a button this does nothing.
        /// </summary>
        internal void EnableButton()
        {
            if (button != null && !buttonDisabled)
                button.Enabled = (!isLinked || (isLinked && this.key.Length > 0));
        }

        /// <summary>
        /// The key of the metadata used to build query for lookups and autoComplete
        /// When this is empty the metadata is self-standing, otherwise the value is expected to be non-empty.
        /// when that's the case this metadata is inactive until value is not empty
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                key = value;
                EnableButton();
            }
        }

        /// <summary>
        /// Comma-separated ids of recently picked categories, newest first. AddToHost loads it from
        /// the registry by field name, and after a confirmed pick AddRecentList reorders it and
        /// SaveRecent writes it back.
        /// </summary>
        string recentList = "";

        /// <summary>
        /// lookup name attribute, needed for XPATH queries
        /// </summary>
        string lookupName = "";

        /// <summary>
        /// lookup description attribute
        /// </summary>
        string lookupDesc = "";

        Label label = new Label();
        Type type = Type.text;
        bool frozen = false;

        /// <summary>
        /// for metadata of types text and date (possibly others),
        /// this provides alternative way or setting the Value property
        /// where the control doesn't have standard text or date properties
        /// </summary>
        string text = "";

        /// <summary>
        /// Set by CreateUI only for single-select category lookups, where control is an AlfCombo
        /// holding MyCat items. Many branches cast control to ComboBox on this flag alone.
        /// </summary>
        bool isCombo = false;

        /// <summary>
        /// Setting this flag to true, allows users to add new categories to
        /// metadata
        /// </summary>
        bool allowAdding = false;

        string defValue = "";
        string name = "";
        string title = "";
        bool visible = true;
        /// <summary>
        /// Created on the first SetTooltip call and reused after that; Dispose releases it.
        /// </summary>
        ToolTip toolTip;

        /// <summary>
        /// Server client used by ReloadCats to fetch categories and handed to the category dialog.
        /// </summary>
        AlfrescoNetClient.AlfrescoNet alf;

        /// <summary>
        /// Cached categories of a cat lookup. Null means not loaded yet, which makes button_Click
        /// and SetCats try the registry first and then the server. Setting Constraints on a combo
        /// resets it to null.
        /// </summary>
        MyCat[] currentCats = null;

        public Control control;

        /// <summary>
        /// Set in CreateUI when lookup constraints start with "table" or "sugar"; in both cases
        /// control is a NewSearch.
        /// </summary>
        bool table = false;
        bool sugar = false;

        Button button;

        /// <summary>
        /// Set by CreateUI. AddToHost, SetLast, RemoveFromHost and Dispose all work on this host.
        /// </summary>
        Control host;

        /// <summary>
        /// Layout columns given by SetPosition: the label spans x1 to x2, and the input starts at
        /// x3 and stops short of x4, all at row y.
        /// </summary>
        int x1;
        int x2;
        int x3;
        int x4;
        int y;

        public delegate void FreeButtonPressedDelegate(Metadata metadata);

        FreeButtonPressedDelegate freeButtonPressed;

        /// <summary>
        /// button pressed event
        /// </summary>
        public event FreeButtonPressedDelegate FreeButtonPressed
        {
            add
            {
                freeButtonPressed += value;
            }
            remove
            {
                freeButtonPressed -= value;
            }
        }


        /// <summary>
        /// Disables the search button in this metadata UI control
        /// This should be done in case where the parent custom data type
        /// should not be used as a lookup by itself
        /// </summary>
        public void DisableButton()
        {
            // From here on EnableButton, EnableButton(bool) and SetReadOnly leave the button
            // alone, so it stays off whatever IsLinked, Key or read-only state later say.
            if (button != null)
                button.Enabled = false;
            buttonDisabled = true;

        }

        bool buttonDisabled = false;


        /// <summary>
        /// Routes a click three ways. A free button raises FreeButtonPressed with this field, a
        /// search button raises Search with the field name, and otherwise a constraint of the form
        /// cat:flags:path opens the category dialog. Constraints of any other shape make the click
        /// do nothing.
        /// </summary>
        void button_Click(object sender, EventArgs e)
        {
            if (freeButton)
            {
                if (freeButtonPressed != null)
                    freeButtonPressed(this);
            }
            else if (searchButton)
            {
                if (searchButtonPressed != null)
                    searchButtonPressed(name);
            }
            else
            {
                // For example, "cat:mw:/some/path" splits into cat, mw and /some/path. An 'm' in
                // the flags makes the dialog multi-select, and a 'w' (or AllowAdding) lets the
                // user add categories.
                string[] cs = constraints.ToString().Split(new char[] { ':' });

                if (cs.Length == 3 && cs[0] == "cat")
                {
                    AlfrescoLookup il = new AlfrescoLookup(alf, cs[2], cs[1].Contains('m'), lookupName, lookupDesc);
                    try
                    {
                        // Categories are fetched once. The registry copy is used when its stored
                        // path matches; otherwise the server is asked and the result is written
                        // back to the registry.
                        if (currentCats == null)
                        {
                            if (!LoadCats(name, cs[2]))
                            {
                                ReloadCats();
                                SaveCats(name, cs[2]);
                            }
                        }
                        il.AllowNewCategory = cs[1].Contains('w') || allowAdding;
                        // The dialog's open-recent choice comes from the registry and is written
                        // back only when the user confirms the dialog with a different choice.
                        bool wasRecent = GetRecent(name);
                        il.OpenRecent = wasRecent;
                        il.AddCats(currentCats);
                        if (selectedCats != null)
                            il.SelectedCats = selectedCats;
                        il.Text += (" - " + title);
                        // The dialog can ask for a fresh list; il_RefreshCatsEvent reloads from
                        // the server and rewrites the cache.
                        il.RefreshCatsEvent += new AlfrescoLookup.RefreshCatsDelegate(il_RefreshCatsEvent);
                        // An empty recent list splits into a single empty entry.
                        il.RecentList = recentList.Split(new char[] { ',' });

                        if (il.ShowDialog(host) == DialogResult.OK)
                        {
                            if (wasRecent != il.OpenRecent)
                                SetRecent(name, !wasRecent);
                            // When the user changed the category list in the dialog, the new list
                            // replaces the cache and is saved, and a combo is refilled from it.
                            if (il.IsDirty)
                            {
                                currentCats = il.GetCats();
                                SaveCats(name, cs[2]);
                                if (isCombo)
                                    SetCats(RefreshXLS);
                            }
                            selectedCats = il.SelectedCats;

                            // Selected names are joined with ", ", so picks A and B give "A, B".
                            // Their ids move to the front of the recent list, which is saved
                            // before Value is set. With nothing selected, Value keeps its old
                            // content.
                            if (selectedCats.Length > 0)
                            {
                                string cstr = selectedCats[0].Name;
                                if (selectedCats.Length > 1)
                                {
                                    for (int cc = 1; cc < selectedCats.Length; cc++)
                                        cstr += (", " + selectedCats[cc].Name);
                                }
                                AddRecentList(selectedCats);
                                SaveRecent();
                                Value = cstr;
                            }

                            // Runs after every confirmed dialog, so listeners and mandatory
                            // colouring see the result even when no category was picked.
                            Changed();
                        }
                    }
                    finally
                    {
                        // The dialog is disposed even when loading or saving categories throws.
                        il.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Called by the dialog when it wants a fresh list. ReloadCats replaces currentCats from
        /// the server, the dialog receives the list, and the registry cache is rewritten. If the
        /// server finds nothing at the path, the earlier cache is handed back unchanged.
        /// </summary>
        void il_RefreshCatsEvent(AlfrescoLookup il)
        {
            ReloadCats();
            il.AddCats(currentCats);
            string[] cs = constraints.ToString().Split(new char[] { ':' });
            if (cs.Length == 3 && cs[0] == "cat")
            {
                SaveCats(name, cs[2]);
            }
        }

        public AlfrescoNetClient.AlfrescoNet Alf { get { return alf; } }

        /// <summary>
        /// this is a flag that initiates generation of search buttons
        /// that have non-standard expected behaviour defined inside
        /// the host window
        /// </summary>
        bool searchButton = false;

        /// <summary>
        /// Read only by CreateUI for single-line text and number fields, so it must be set before
        /// CreateUI to get a button. In button_Click it takes precedence over the category dialog.
        /// </summary>
        public bool SearchButton
        {
            get { return searchButton; }
            set { searchButton = value; }
        }

        /// <summary>
        /// this is a flag that initiates generation of search buttons
        /// that have non-standard expected behaviour defined inside
        /// the host window
        /// </summary>
        bool freeButton = false;

        /// <summary>
        /// Checked first in button_Click, ahead of SearchButton. It does not create a button by
        /// itself.
        /// </summary>
        public bool FreeButton
        {
            get { return freeButton; }
            set { freeButton = value; }
        }

        /// <summary>
        /// For lookups this is a string such as cat:flags:path, or one starting with table or
        /// sugar. For list fields it is a string array of choices, which CreateUI casts directly.
        /// </summary>
        object constraints = null;

        /// <summary>
        /// constraints are used for list and lookup (categories) types
        /// </summary>
        public object Constraints
        {
            get { return constraints; }
            set
            {
                // For a category combo, new constraints empty the items and the cache, so the next
                // drop-down or Value set reloads from the new path.
                constraints = value;
                if (isCombo)
                {
                    (control as ComboBox).Items.Clear();
                    currentCats = null;
                }
            }
        }

        /// <summary>
        /// defines the type of the metadata:
        /// lookup - allows selection of category
        /// text - plain text field
        /// list - drop down list with static values
        /// date - date field implementno
        /// </summary>
        public Type MetaType
        {
            get { return type; }
            set { type = value; }
        }

        MyCat[] selectedCats = null;

        /// <summary>
        /// selected cats - only for type lookup
        /// </summary>
        public MyCat[] SelectedCats
        {
            get { return selectedCats; }
        }

        /// <summary>
        /// Write-only. It stores the text and shows it when the control is a plain text box. While
        /// stored text is not empty, the Value getter of a text-box field returns control.Tag
        /// instead of the box's text.
        /// </summary>
        public string Text
        {
            set
            {
                text = value;
                if (type == Type.text && !isCombo)
                    (control as TextBox).Text = value;
            }
        }

        /// <summary>
        /// Only table and sugar fields ask their NewSearch; every other kind reports not empty.
        /// </summary>
        public bool IsEmpty()
        {
            if (table || sugar)
            {
                NewSearch ns = control as NewSearch;
                return ns.IsEmpty();
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the NewSearch only for sugar lookups and fills it first when it is empty. Table
        /// lookups and all other fields give null.
        /// </summary>
        public object CustomControl
        {
            get
            {
                if (control != null)
                {
                    if (type == Type.lookup || type == Type.sugar)
                    {
                        if (sugar)
                        {
                            NewSearch ns = control as NewSearch;
                            if (ns.IsEmpty())
                            {
                                SetCats(RefreshXLS);
                            }
                            return ns;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Only the value "empty" is tested, by the date branch of the Value setter.
        /// </summary>
        public string ValueType { get; set; }

        /// <summary>
        /// The returned shape depends on the type: a list gives the selected string or "", a number
        /// gives a double, a boolean gives a bool, a date gives a string, other kinds give a
        /// string, and the result is null when there is no control.
        /// </summary>
        public object Value
        {
            get
            {
                if (control == null)
                    return null;
                if (type == Type.list)
                {
                    ComboBox cmb = control as ComboBox;
                    object val = cmb.SelectedItem;
                    if (val == null)
                        return "";
                    else
                        return val.ToString();
                }
                else if (type == Type.number)
                {
                    // Trimmed text " 12 " gives 12.0, while "abc" or "" give 0.0.
                    double f = 0;
                    if (double.TryParse((control as TextBox).Text.Trim(), out f))
                        return f;
                    else
                        return (double)0;
                }
                else if (type == Type.text || type == Type.lookup || type == Type.sugar)
                {
                    // An empty table or sugar control is filled before its value is read, so the
                    // first read can trigger a data load.
                    if (table)
                    {
                        NewSearch ns = control as NewSearch;
                        if (ns.IsEmpty())
                            SetCats(RefreshXLS);
                        return ns.GetValue();
                    }
                    else if (sugar)
                    {
                        NewSearch ns = control as NewSearch;
                        if (ns.IsEmpty())
                        {
                            SetCats(RefreshXLS);
                        }
                        return ns.GetValue();
                    }
                    else if (isCombo)
                    {
                        ComboBox cb = control as ComboBox;
                        if (cb.SelectedIndex >= 0)
                            return (cb.SelectedItem as MyCat).Name;
                        else
                            return "";
                    }
                    else
                    {
                        // A non-empty text set through Text makes the raw value stored in Tag win
                        // over the box's visible text.
                        if (text.Length > 0)
                            return control.Tag;
                        else
                            return (control as TextBox).Text.Trim();
                    }
                }
                else if (type == Type.boolean)
                {
                    return (control as CheckBox).Checked;
                }
                else if (type == Type.date)
                {
                    // The sortable format gives 19 characters, so after adding ".+00:00" the '+'
                    // sits at index 20. The loop inserts a '0' at indexes 20, 21 and 22, which
                    // turns the fraction into ".000" and leaves the '+' at index 23.
                    string d = String.Format("{0:s}", (control as DateTimePicker).Value) + ".+00:00";
                    for (int n = d.IndexOf('+'); n < 23; n++)
                    {
                        d = d.Substring(0, n) + '0' + d.Substring(n);
                    }
                    return d;
                }
                return null;
            }
            set
            {
                // The raw value is kept in control.Tag first, because the getter returns Tag for
                // fields whose Text was set. Every set, even one without a control, ends in
                // Changed.
                if (control != null)
                {
                    control.Tag = value;
                    if (type == Type.list)
                    {
                        // An empty string clears the selection; any other text selects the
                        // matching item through ComboBox.Text.
                        if (value.ToString().Length == 0)
                            (control as ComboBox).SelectedIndex = -1;
                        else
                            (control as ComboBox).Text = value.ToString();
                    }
                    else if (type == Type.number)
                    {
                        (control as TextBox).Text = value.ToString();
                    }
                    else if (type == Type.text || type == Type.lookup)
                    {
                        if (isCombo)
                        {
                            ComboBox cb = control as ComboBox;
                            // An unfilled combo is loaded first. The name match ignores case, and
                            // a value that matches no item leaves the combo with nothing selected.
                            if (cb.Items.Count == 0)
                                SetCats(RefreshXLS);
                            cb.SelectedIndex = -1;
                            foreach (MyCat mc in cb.Items)
                            {
                                if (mc.Name.ToLower() == value.ToString().ToLower())
                                {
                                    cb.SelectedItem = mc;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (table)
                            {
                                NewSearch ns = control as NewSearch;
                                ns.SetValue(value.ToString());
                            }
                            else if (sugar)
                            {
                                NewSearch ns = control as NewSearch;
                                ns.SetValue(value.ToString());
                            }
                            else
                                (control as TextBox).Text = value.ToString();
                        }
                    }
                    else if (type == Type.boolean)
                    {
                        (control as CheckBox).Checked = (bool)value;
                    }
                    else if (type == Type.date)
                    {
                        // With ValueType "empty", null is stored as day 0 in the OLE Automation date
                        // system and shown blank through a single-space format, while a date is
                        // shown as it is.
                        if (ValueType == "empty")
                        {
                            if (value != null)
                            {
                                (control as DateTimePicker).Value = (DateTime)value;
                                (control as DateTimePicker).CustomFormat = "dd MM yyyy";
                            }
                            else
                            {
                                (control as DateTimePicker).Value = DateTime.FromOADate(0);
                                (control as DateTimePicker).CustomFormat = " ";
                            }
                        }
                        else
                            (control as DateTimePicker).Value = (DateTime)value;
                    }
                }
                // Listeners are told about the set even when the value is the same as before.
                Changed();
            }
        }

        /// <summary>
        /// just adds the text to a currently seleced part of text
        /// in the text box
        /// </summary>
        /// <param name="value"></param>
        public void ReplaceSelection(string value)
        {
            // Inserts at the caret, or over the selection, for number, text and lookup fields, and
            // passes table and sugar fields to NewSearch. For other types only Tag changes.
            // Changed always follows.
            if (control != null)
            {
                control.Tag = value;
                if (type == Type.number)
                {
                    (control as TextBox).SelectedText = value;
                }
                else if (type == Type.text || type == Type.lookup)
                {

                    if (table)
                    {
                        NewSearch ns = control as NewSearch;
                        ns.ReplaceSelection(value.ToString());
                    }
                    else if (sugar)
                    {
                        NewSearch ns = control as NewSearch;
                        ns.ReplaceSelection(value.ToString());
                    }
                    else
                        (control as TextBox).SelectedText = value;
                }
            }
            Changed();
        }

        public delegate void ValueChangedDelegate(string name);

        ValueChangedDelegate valueChanged;

        /// <summary>
        /// value changed event
        /// </summary>
        public event ValueChangedDelegate ValueChanged
        {
            add
            {
                valueChanged += value;
            }
            remove
            {
                valueChanged -= value;
            }
        }

        /// <summary>
        /// Guards Changed against re-entry. Reading Value for a table or sugar field can call
        /// SetCats, which calls Changed again.
        /// </summary>
        bool changing = false;

        /// <summary>
        /// Raises ValueChanged with the field name. For a mandatory field it then colours the label
        /// red when the field is empty and black otherwise. Any exception from listeners or casts
        /// is swallowed, and the guard is reset in every case.
        /// </summary>
        void Changed()
        {
            if (changing)
                return;
            changing = true;
            try
            {
                if (valueChanged != null)
                    valueChanged(name);
                if (mandatory)
                {
                    if (table)
                    {
                        // A table or sugar field counts as filled when the NewSearch value, as a
                        // string, is not empty.
                        label.ForeColor = (this.Value.ToString().Length > 0) ? Color.Black : Color.Red;
                    }
                    else if (sugar)
                    {
                        label.ForeColor = (this.Value.ToString().Length > 0) ? Color.Black : Color.Red;
                    }
                    else if (type == Type.lookup || type == Type.number || type == Type.text || type == Type.list)
                    {
                        // Combos count as filled when an item is selected, and text boxes when
                        // their trimmed text is not empty. Boolean and date fields are never
                        // recoloured here.
                        if (isCombo || (type == Type.list))
                            label.ForeColor = ((control as ComboBox).SelectedIndex >= 0) ? Color.Black : Color.Red;
                        else
                            label.ForeColor = ((control as TextBox).Text.Trim().Length > 0) ? Color.Black : Color.Red;
                    }
                }
            }
            catch { }
            changing = false;
        }

        public delegate void SearchButtonDelegate(string name);

        SearchButtonDelegate searchButtonPressed;

        /// <summary>
        /// search button pressed
        /// </summary>
        public event SearchButtonDelegate Search
        {
            add
            {
                searchButtonPressed += value;
            }
            remove
            {
                searchButtonPressed -= value;
            }
        }


        /// <summary>
        /// mandatory - the lable colour changes accordingly
        /// </summary>
        bool mandatory = false;

        public bool Mandatory
        {
            get { return mandatory; }
            set { mandatory = value; }
        }

        /// <summary>
        /// this is the internal name from the data model
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// this is the label name in the data model
        /// or the name that is used for the user to identify 
        /// the control
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Read only by CreateUI. Changing it later does not affect controls already built;
        /// SetReadOnly is for those.
        /// </summary>
        bool readOnly = false;

        /// <summary>
        /// disables editing of the control
        /// </summary>
        public bool ReadOnly
        {
            set { readOnly = value; }
        }

        /// <summary>
        /// A TextBox stays enabled but becomes read-only, and its button follows it unless
        /// DisableButton has run. Any other control is enabled or disabled as a whole. CreateUI
        /// must have run first.
        /// </summary>
        public void SetReadOnly(bool val)
        {
            if (control.GetType() == typeof(TextBox))
            {
                (control as TextBox).ReadOnly = val;
                if (button != null && !buttonDisabled)
                    button.Enabled = !val;
            }
            else
                control.Enabled = !val;
        }

        /// <summary>
        /// Only a flag. SetVisible is what shows or hides the controls, and it updates this flag as
        /// well.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>
        /// Shows or hides the label, the control and any button together. CreateUI must have run
        /// first.
        /// </summary>
        public void SetVisible(bool val)
        {
            label.Visible = val;
            control.Visible = val;
            if (button != null)
                button.Visible = val;
            this.Visible = val;

        }

        /// <summary>
        /// Whether this is a text field that makes use of multiline
        /// </summary>
        bool multiline = false;

        public bool Multiline
        {
            get
            {
                return multiline;
            }
        }

        /// <summary>
        /// Unlike EnableButton(), this ignores IsLinked and Key, but it still respects
        /// DisableButton.
        /// </summary>
        public void EnableButton(bool enable)
        {
            if (button != null && !buttonDisabled)
                button.Enabled = enable;
        }
        #endregion

        #region SetupUI
        /// <summary>
        /// A string constraint of five colon-separated parts that is not a table constraint is cut
        /// to its first three parts, and the last two become the lookup name and description
        /// attributes. For example, "cat:m:/p:n:d" becomes "cat:m:/p" with lookupName n and
        /// lookupDesc d. No controls are built here.
        /// </summary>
        public Metadata(Plugin plugin, AlfrescoNetClient.AlfrescoNet alf, string name, string title, Type type, bool mandatory, object constraints, bool readOnly, bool multiline, string defValue, bool allowAdding)
        {
            if (constraints != null && constraints.GetType() == typeof(string))
            {
                string[] cs = (constraints as string).Split(new char[] { ':' });
                if (cs.Length == 5 && cs[0] != "table")
                {
                    lookupName = cs[3];
                    lookupDesc = cs[4];
                    constraints = cs[0] + ":" + cs[1] + ":" + cs[2];
                }
            }
            this.plugin = plugin;
            this.alf = alf;
            this.name = name;
            this.title = title;
            this.type = type;
            this.mandatory = mandatory;
            this.constraints = constraints;
            this.readOnly = readOnly;
            this.multiline = multiline;
            this.defValue = defValue;
            this.allowAdding = allowAdding;
        }

        /// <summary>
        /// Same as the first constructor, and it also sets the initial Visible flag.
        /// </summary>
        public Metadata(Plugin plugin, AlfrescoNetClient.AlfrescoNet alf, string name, string title, Type type, bool mandatory, object constraints, bool readOnly, bool multiline, string defValue, bool allowAdding, bool visible)
        {
            if (constraints != null && constraints.GetType() == typeof(string))
            {
                string[] cs = (constraints as string).Split(new char[] { ':' });
                if (cs.Length == 5 && cs[0] != "table")
                {
                    lookupName = cs[3];
                    lookupDesc = cs[4];
                    constraints = cs[0] + ":" + cs[1] + ":" + cs[2];
                }
            }
            this.plugin = plugin;
            this.alf = alf;
            this.name = name;
            this.title = title;
            this.type = type;
            this.mandatory = mandatory;
            this.constraints = constraints;
            this.readOnly = readOnly;
            this.multiline = multiline;
            this.defValue = defValue;
            this.allowAdding = allowAdding;
            this.visible = visible;
        }

        /// <summary>
        /// Takes the label, control and button off the host and disposes them. It does nothing when
        /// CreateUI never ran, and unlike Dispose it keeps the tooltip.
        /// </summary>
        internal void RemoveFromHost()
        {
            if (host != null)
            {
                if (label != null)
                {
                    host.Controls.Remove(label);
                    label.Dispose();
                }
                if (control != null)
                {
                    host.Controls.Remove(control);
                    control.Dispose();
                }
                if (button != null)
                {
                    host.Controls.Remove(button);
                    button.Dispose();
                }
            }

        }

        /// <summary>
        /// Shared by all fields and passed as the refresh argument of SetCats. For sugar fields it
        /// chooses between rebuilding the workbook data table and reading it as it is.
        /// </summary>
        public static bool RefreshXLS { get; set; }

        /// <summary>
        /// refreshes the xls db in the plugin if current custom control
        /// is from excel workbook
        /// </summary>
        public void RefreshDb()
        {
            // Only table and sugar fields that already hold data are refilled. Empty ones are left
            // to load on demand through Value or CustomControl.
            if (constraints != null)
            {
                string[] cs = constraints.ToString().Split(new char[] { ':' });
                if (cs != null && cs.Length > 0 && cs[0] == "table")
                {
                    if (!IsEmpty())
                    {
                        SetCats(RefreshXLS);
                    }
                }
                else if (cs != null && cs.Length > 0 && cs[0] == "sugar")
                {
                    if (!IsEmpty())
                    {
                        SetCats(RefreshXLS);
                    }
                }
            }
        }


        /// <summary>
        /// Has an effect only once CreateUI has made a button. A single ToolTip is created on first
        /// use and reused after that.
        /// </summary>
        public void SetTooltip(string tooltip)
        {
            if (button != null)
            {
                if (toolTip == null)
                    toolTip = new ToolTip();
                toolTip.SetToolTip(button, tooltip);
            }
        }

        public bool Frozen
        {
            get { return frozen; }
            set { frozen = value; }
        }

        public bool AllowAdding
        {
            get { return allowAdding; }
            set { allowAdding = value; }
        }

        /// <summary>
        /// Gives the table to NewSearch for table and sugar fields, with the first column's name as
        /// the key column, so dt needs at least one column. Other fields ignore it.
        /// </summary>
        public void SetValues(DataTable dt)
        {

            if (constraints != null)
            {
                string[] cs = constraints.ToString().Split(new char[] { ':' });
                if (cs != null && cs.Length > 0 && cs[0] == "table")
                {
                    NewSearch ns = control as NewSearch;
                    ns.SetTable(dt, dt.Columns[0].ColumnName);
                }
                else if (cs != null && cs.Length > 0 && cs[0] == "sugar")
                {
                    NewSearch ns = control as NewSearch;
                    ns.SetTable(dt, dt.Columns[0].ColumnName);
                }
            }
        }

        /// <summary>
        /// Fills the choices of the field. Table fields only raise Changed, sugar fields load
        /// customer data from the plugin's workbook path, and category combos take cached or
        /// fetched categories. Every branch ends in Changed, and constraints must not be null.
        /// </summary>
        public void SetCats(bool refresh)
        {
            string[] cs = constraints.ToString().Split(new char[] { ':' });
            if (cs.Length > 0 && cs[0] == "table")
            {
                Changed();
                return;
            }
            if (cs[0] == "sugar")
            {
                NewSearch ns = control as NewSearch;
                if (plugin != null)
                {
                    List<Dictionary<string, string>> ld = new List<Dictionary<string, string>>();
                    CustomerData cd = new CustomerData();
                    // The CustomerData cache switch is a static setting shared by all instances,
                    // copied from MetadataControl before each read.
                    CustomerData.RefreshCache = MetadataControl.RefreshCacheXML;
                    // With refresh true the data table is rebuilt from the workbook file; with
                    // false it is read as it is.
                    if (refresh)
                    {
                        cd.RefreshDataTable(plugin.xlsFile);
                    }
                    else
                    {
                        cd.Read(plugin.xlsFile);
                    }
                    ld = cd.AddTo(ld);
                    DataTable values = CustomerData.ToDataTable(ld);
                    // The NewSearch control keys its rows on the keyName column built by
                    // CustomerData.ToDataTable.
                    ns.SetTable(values, "keyName");
                    values.Dispose();
                }
            }
            else if (isCombo)
            {
                if (cs.Length == 3 && cs[0] == "cat")
                {
                    ComboBox cb = control as ComboBox;
                    // Items are cleared first, so repeated calls do not add the same categories
                    // twice.
                    cb.Items.Clear();
                    if (currentCats == null)
                    {
                        if (!LoadCats(name, cs[2]))
                        {
                            ReloadCats();
                            SaveCats(name, cs[2]);
                        }
                    }
                    // If both the registry and the server gave nothing, currentCats stays null and
                    // the combo stays empty.
                    if (currentCats != null)
                        foreach (MyCat mc in currentCats)
                            cb.Items.Add(mc);
                }
            }
            Changed();
        }

        /// <summary>
        /// retrieves current cats for use in this or other metadata types
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        bool LoadCats(string key, string path)
        {
            // Reads the cache entry named key under the per-user Cats key. The entry counts only
            // when its stored path equals path, ignoring case. Each subkey is one category: its
            // name is the id, and its name and desc values give the text. CreateSubKey makes the
            // entry when it is missing; such an entry has no path, so the load fails for any
            // non-empty path and currentCats is left as it was.
            List<MyCat> mts = new List<MyCat>();
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Northwind Software\ifresco Profiler\Cats"))
            {
                using (RegistryKey subKey = rk.CreateSubKey(key))
                {
                    if ((subKey.GetValue("path", "").ToString().ToLower()) == path.ToLower())
                    {
                        foreach (string subkeyname in subKey.GetSubKeyNames())
                        {
                            using (RegistryKey rk2 = subKey.OpenSubKey(subkeyname))
                            {
                                mts.Add(new MyCat(subkeyname, rk2.GetValue("name").ToString(), rk2.GetValue("desc").ToString()));
                            }
                        }
                        currentCats = mts.ToArray();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the server for the category at the constraint's path and replaces currentCats with
        /// its direct subcategories, taking ids from each node's uuid. A path the server does not
        /// resolve leaves the cache as it was. The wait cursor is shown while the call runs.
        /// </summary>
        void ReloadCats()
        {
            string[] cs = constraints.ToString().Split(new char[] { ':' });
            if (cs.Length == 3 && cs[0] == "cat")
            {
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Position = Cursor.Position;
                AlfrescoNetClient.CategoryNode category = alf.CategoryFromPath(cs[2]);
                if (category != null)
                {
                    //retrieve all sub-categories of the category
                    List<MyCat> mts = new List<MyCat>();
                    AlfrescoNetClient.CategoryNode[] children = category.GetSubCategories();
                    if (children != null)
                        foreach (AlfrescoNetClient.CategoryNode mt in children)
                        {
                            mts.Add(new MyCat(mt.reference.uuid, AlfrescoLookup.GetName(mt), AlfrescoLookup.GetDescription(mt)));
                        }
                    currentCats = mts.ToArray();
                }
                Cursor.Current = Cursors.Default;
                Cursor.Position = Cursor.Position;
            }
        }

        /// <summary>
        /// Writes currentCats under the entry named key, together with the path that LoadCats will
        /// later compare. Nothing is written while the cache is null.
        /// </summary>
        internal void SaveCats(string key, string path)
        {
            if (currentCats == null)
                return;
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Northwind Software\ifresco Profiler\Cats"))
            {
                // The existing entry's categories are deleted first, matched without case, so that
                // removed categories do not linger as stale subkeys; its values, such as the "open
                // recent" preference, stay.
                foreach (string subkeyname in rk.GetSubKeyNames())
                {
                    if (subkeyname.ToLower() == key.ToLower())
                    {
                        using (RegistryKey old = rk.OpenSubKey(subkeyname, true))
                            foreach (string id in old.GetSubKeyNames())
                                old.DeleteSubKeyTree(id);
                        break;
                    }
                }

                using (RegistryKey subKey = rk.CreateSubKey(key))
                {
                    subKey.SetValue("path", path);
                    foreach (MyCat mt in currentCats)
                    {
                        using (RegistryKey ssubKey = subKey.CreateSubKey(mt.Id))
                        {
                            ssubKey.SetValue("name", mt.Name);
                            ssubKey.SetValue("desc", mt.Description);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the label, the control and an optional button from the type, constraints and
        /// flags, at the positions given by SetPosition, but does not add them to host; AddToHost
        /// does that. Returns the extra height the row needs: one text-box height for a multiline
        /// box, otherwise 0.
        /// </summary>
        public int CreateUI(Control host)
        {
            this.host = host;
            int h = 0;

            if (mandatory)
                label.ForeColor = Color.Red;
            AnchorStyles anchors = AnchorStyles.Top | AnchorStyles.Left;
            if (type == Type.text || type == Type.number)
            {
                TextBox t = new TextBox();
                t.Location = new Point(x3, y);
                int lh = t.Height;
                // The box runs from x3 to 30 pixels short of x4, and a multiline box is two single
                // lines tall.
                t.Size = new Size(x4 - x3 - 30, (multiline ? 2 * t.Height : t.Height));
                if (multiline)
                {
                    t.Multiline = true;
                    t.ScrollBars = ScrollBars.Vertical;
                    h = lh;
                }
                else if (searchButton)
                {
                    button = new Button();
                    button.TabStop = false;
                    // The button starts a third of a line height to the right of the box and is
                    // seven sixths of a line height wide. With lh 20 this gives a gap of 6 and a
                    // width of 23, using integer division.
                    button.Location = new Point(t.Right + 2 * lh / 6, y);
                    button.Size = new Size(7 * lh / 6, lh);
                    button.Text = "...";
                    button.Click += new EventHandler(button_Click);
                }
                if (type == Type.number)
                {
                    // Number fields filter keys as they are typed and check the whole text when
                    // focus leaves.
                    t.Leave += new EventHandler(t_Leave);
                    t.KeyPress += new KeyPressEventHandler(t_KeyPress);
                }
                else if (type != Type.date)
                    anchors = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                t.TextChanged += new EventHandler(t_TextChanged);
                label.Location = new Point(x1, y);
                label.Size = new Size(x2 - x1, lh);
                label.Text = title + ':';
                if (readOnly)
                    t.ReadOnly = true;

                control = t;
            }
            if (type == Type.list)
            {
                AlfCombo c = new AlfCombo();
                c.Sorted = true;
                c.DropDownStyle = ComboBoxStyle.DropDownList;
                c.Location = new Point(x3, y);
                c.Size = new Size(x4 - x3 - 30, c.Height);
                int lh = c.Height;
                // For list fields the constraints must be a string array; each string becomes an
                // item, sorted by the combo.
                if (constraints != null)
                    foreach (string s in (string[])constraints)
                        c.Items.Add(s);
                if (readOnly)
                    c.Enabled = false;
                c.SelectedIndexChanged += new EventHandler(c_SelectedIndexChanged);

                anchors = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                label.Location = new Point(x1, y);
                label.Size = new Size(x2 - x1, lh);
                label.Text = title + ':';
                control = c;
            }
            if (type == Type.boolean)
            {
                CheckBox cb = new CheckBox();
                cb.Location = new Point(x3, y);
                cb.Size = new Size(x4 - x3, cb.Height);
                // Only the exact default text "true" starts the box checked.
                cb.Checked = (defValue == "true");
                cb.Text = title;
                if (readOnly)
                    cb.Enabled = false;
                if (mandatory)
                    cb.ForeColor = Color.Red;
                control = cb;
                cb.CheckedChanged += new EventHandler(c_CheckedChanged);
                // With an empty label text, AddToHost and SetLast skip the label, because the
                // check box shows the title itself.
                label.Text = "";
            }
            if (type == Type.date)
            {
                DateTimePicker dtp = new DateTimePicker();
                dtp.Format = DateTimePickerFormat.Custom;
                dtp.CustomFormat = "dd MM yyyy";
                dtp.Location = new Point(x3, y);
                int lh = dtp.Height;
                dtp.Size = new Size(x4 - x3 - 30, dtp.Height);
                if (readOnly)
                    dtp.Enabled = false;
                label.Location = new Point(x1, y);
                label.Size = new Size(x2 - x1, lh);
                label.Text = title + ':';

                control = dtp;
                dtp.ValueChanged += new EventHandler(d_ValueChanged);
            }
            if (type == Type.lookup)
            {
                bool multiselect = false;
                // The multi-select flag comes only from a cat constraint whose flags contain 'm'.
                string[] cs = constraints.ToString().Split(new char[] { ':' });
                if (cs.Length == 3 && cs[0] == "cat" && cs[1].Contains("m"))
                    multiselect = true;
                // A starting height used to size the control before the real control height is
                // known.
                int lh = 20;
                button = new Button();
                button.TabStop = false;
                if (cs[0] == "table") // table/cascading combos 
                {
                    NewSearch ns = new NewSearch();
                    ns.Location = new Point(x3, y);
                    ns.Size = new Size(x4 - x3 - 3 * lh / 2, ns.GetCollapsedHeight());
                    anchors = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    lh = ns.GetCollapsedHeight();
                    control = ns;
                    button.Location = new Point(ns.Right + 2 * lh / 6, y);
                    table = true;
                    ns.SelectedChanged += new NewSearch.SelectedChangedDelegate(s_SelectedChanged);
                    ns.Expanded += new NewSearch.ExpandedDelegate(s_Expanded);
                    // The table button stays visible only when the flags contain 'm' or 'w'.
                    if (!cs[1].Contains("m") && !cs[1].Contains("w"))
                        button.Visible = false;
                }
                else if (cs[0] == "sugar") // SugarCRM
                {
                    NewSearch ns = new NewSearch();
                    ns.Location = new Point(x3, y);
                    ns.Size = new Size(x4 - x3 - 3 * lh / 2, ns.GetCollapsedHeight());
                    anchors = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    lh = ns.GetCollapsedHeight();
                    control = ns;
                    button.Location = new Point(ns.Right + 2 * lh / 6, y);
                    sugar = true;
                    ns.SelectedChanged += new NewSearch.SelectedChangedDelegate(s_SelectedChanged);
                    ns.Expanded += new NewSearch.ExpandedDelegate(s_Expanded);
                    button.Visible = false;
                }
                else if (multiselect)
                {
                    // The multi-select box is always read-only; its text is filled from the dialog
                    // in button_Click.
                    TextBox cmb = new TextBox();
                    cmb.Location = new Point(x3, y);
                    lh = cmb.Height;
                    cmb.Size = new Size(x4 - x3 - 3 * lh / 2, cmb.Height);
                    cmb.ReadOnly = true;
                    if (readOnly)
                        cmb.ReadOnly = true;
                    control = cmb;
                    button.Location = new Point(cmb.Right + 2 * lh / 6, y);
                }
                else
                {
                    // Single-select category lookups become sorted drop-down lists that load their
                    // items on first drop-down.
                    isCombo = true;
                    AlfCombo cmb = new AlfCombo();
                    cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                    cmb.Location = new Point(x3, y);
                    cmb.Size = new Size(x4 - x3 - 3 * lh / 2, cmb.Height);
                    cmb.Sorted = true;
                    cmb.DropDown += new EventHandler(c_DropDown);
                    anchors = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    lh = cmb.Height;
                    control = cmb;
                    button.Location = new Point(cmb.Right + 2 * lh / 6, y);
                    cmb.SelectedIndexChanged += new EventHandler(c_SelectedIndexChanged);
                }
                button.Size = new Size(7 * lh / 6, lh);
                if (table)
                {
                    button.Text = "";
                    button.ImageAlign = ContentAlignment.MiddleCenter;
                }
                else if (sugar)
                {
                    button.Text = "";
                    button.ImageAlign = ContentAlignment.MiddleCenter;
                }
                else
                    button.Text = "...";
                button.Click += new EventHandler(button_Click);
                label.Location = new Point(x1, y);
                label.Size = new Size(x2 - x1, lh);
                label.Text = title + ':';
            }

            // AddToHost later sets the control's anchor to Top, Left and Right whatever was chosen
            // here.
            control.Anchor = anchors;

            if (button != null)
                button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            return h;
        }

        /// <summary>
        /// Lets through control keys, digits and a single comma; any other character, or a second
        /// comma, is swallowed. Text set by code or pasted does not pass through here, and t_Leave
        /// checks the result.
        /// </summary>
        void t_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != ','))
            {
                e.Handled = true;
            }
            // checks for commas
            if (e.KeyChar == ',')
            {
                if ((sender as TextBox).Text.IndexOf(',') > -1)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Scrolls the parent panel so an expanded NewSearch is fully visible. For example, a
        /// control bottom of 300, a panel height of 200 and a scroll position of -50 give a visible
        /// limit of 250, so the panel scrolls to 50 + 300 - 250 = 100. The sender's parent must be
        /// a Panel.
        /// </summary>
        void s_Expanded(object sender)
        {
            Control control = sender as Control;
            Panel panel = control.Parent as Panel;

            // adjust the panel's scroll position
            // so that the new control is always brought into view
            int bottom, height;
            Point loc = control.Location;
            bottom = loc.Y + control.Height;
            height = panel.Height - panel.AutoScrollPosition.Y;
            if (height < bottom)
            {
                panel.AutoScrollPosition = new Point(-panel.AutoScrollPosition.X,
                    -panel.AutoScrollPosition.Y + bottom - height);
            }
        }

        /// <summary>
        /// Selection changes in NewSearch go through the common change path.
        /// </summary>
        void s_SelectedChanged()
        {
            Changed();
        }

        /// <summary>
        /// Adds the parts built by CreateUI to the host, which must already have run. The label is
        /// added only when it has text. The stored recent list is then loaded, and Changed sets the
        /// initial mandatory colour.
        /// </summary>
        public void AddToHost()
        {
            if (label.Text.Length > 0)
            {
                label.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                host.Controls.Add(label);
            }
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            host.Controls.Add(control);
            if (button != null)
            {
                button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                host.Controls.Add(button);
            }
            LoadRecent();
            Changed();
        }

        /// <summary>
        /// Clears the text when it does not parse as a double, so a number field left with invalid
        /// text ends up empty.
        /// </summary>
        void t_Leave(object sender, EventArgs e)
        {
            double f = 0;
            TextBox tb = control as TextBox;
            if (!double.TryParse(tb.Text, out f))
                tb.Text = "";
        }

        /// <summary>
        /// Must be called before CreateUI, which reads these columns and row.
        /// </summary>
        public void SetPosition(int x1, int x2, int x3, int x4, int y)
        {
            this.x1 = x1;
            this.x2 = x2;
            this.x3 = x3;
            this.x4 = x4;
            this.y = y;
        }

        /// <summary>
        /// Takes the parts off the host when there is one and disposes them together with the
        /// tooltip. Control must exist, which means CreateUI must have run.
        /// </summary>
        public void Dispose()
        {
            if (host != null)
            {
                host.Controls.Remove(label);
                host.Controls.Remove(control);
                if (button != null)
                    host.Controls.Remove(button);
            }
            label.Dispose();
            control.Dispose();
            if (button != null)
                button.Dispose();
            if (toolTip != null)
                toolTip.Dispose();
        }

        internal void Focus()
        {
            if (control != null)
                control.Focus();
        }

        internal bool HasFocus()
        {
            return control != null && control.Focused;
        }

        /// <summary>
        /// moves the controls of this metadata to the end of the host's controls
        /// </summary>
        internal void SetLast()
        {
            // An empty label was skipped in AddToHost, so it is not moved.
            int count = 2;
            if (button != null)
                count = 3;
            if (label.Text.Length == 0)
                count--;
            // Assumes the field's parts are the last ones in the host's list. With a label and a
            // button, count is 3 and the parts move to positions Count-3, Count-2 and Count-1 in
            // that order.
            int index = host.Controls.Count - count;
            if (label.Text.Length > 0)
                host.Controls.SetChildIndex(label, index++);
            host.Controls.SetChildIndex(control, index++);
            if (button != null)
                host.Controls.SetChildIndex(button, index);
        }
        #endregion

        #region Reactive_Methods
        /// <summary>
        /// Fills an empty category combo the first time it drops down.
        /// </summary>
        void c_DropDown(object sender, EventArgs e)
        {
            ComboBox c = control as ComboBox;
            if (c.Items.Count == 0)
                SetCats(RefreshXLS);
        }

        void d_ValueChanged(object sender, EventArgs e)
        {
            Changed();
        }

        void c_CheckedChanged(object sender, EventArgs e)
        {
            Changed();
        }

        /// <summary>
        /// For a category combo, selectedCats follows the selection as a one-item array, or an
        /// empty array when nothing is selected.
        /// </summary>
        void c_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isCombo)
            {
                ComboBox cb = control as ComboBox;
                if (cb.SelectedIndex >= 0)
                {
                    selectedCats = new MyCat[1];
                    selectedCats[0] = cb.SelectedItem as MyCat;
                }
                else
                    selectedCats = new MyCat[] { };
            }
            Changed();
        }

        void t_TextChanged(object sender, EventArgs e)
        {
            Changed();
        }

        /// <summary>
        /// Moves each picked id to the front, keeping others in order. For example, "a,b,c" with
        /// picks c then d gives "c,a,b" and then "d,c,a,b". An empty list starts as one empty
        /// entry, and the final trim drops the trailing comma, so "" with pick x gives "x".
        /// </summary>
        void AddRecentList(MyCat[] categs)
        {
            List<string> recentIds = new List<string>(this.recentList.Split(new char[] { ',' }));
            foreach (MyCat mc in categs)
            {
                for (int z = recentIds.Count - 1; z >= 0; z--)
                {
                    if (mc.Id == recentIds[z])
                    {
                        recentIds.RemoveAt(z);
                        break;
                    }
                }
                recentIds.Insert(0, mc.Id);
            }
            string rl = "";
            foreach (string s in recentIds)
                rl += s + ',';
            this.recentList = rl.Trim(new char[] { ',' });
        }

        /// <summary>
        /// The recent list is stored as a string value named after the field.
        /// </summary>
        void LoadRecent()
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Northwind Software\ifresco Profiler\Recent"))
            {
                recentList = (string)rk.GetValue(name, "");
            }
        }

        void SaveRecent()
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Northwind Software\ifresco Profiler\Recent"))
            {
                rk.SetValue(name, recentList);
            }
        }

        /// <summary>
        /// Reads the open-recent preference stored as "yes" or "no" in the value "recect" of the
        /// field's Cats entry; a missing value counts as no. SaveCats keeps this value when it
        /// rewrites the categories.
        /// </summary>
        bool GetRecent(string key)
        {
            bool recent = false;
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Northwind Software\ifresco Profiler\Cats"))
            {
                using (RegistryKey subKey = rk.CreateSubKey(key))
                {
                    recent = ((string)subKey.GetValue("recect", "no") == "yes");
                }
            }
            return recent;
        }

        /// <summary>
        /// Writes the preference next to the cached categories, creating the entry if needed.
        /// </summary>
        void SetRecent(string key, bool recent)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Northwind Software\ifresco Profiler\Cats"))
            {
                using (RegistryKey subKey = rk.CreateSubKey(key))
                {
                    subKey.SetValue("recect", recent ? "yes" : "no");
                }
            }
        }
        #endregion

        /// <summary>
        /// Values are numbered explicitly. CreateUI branches only on number, text, list, boolean,
        /// date and lookup; table and sugar fields are built as lookups from their constraints.
        /// </summary>
        public enum Type
        {
            number = 0,
            text = 1,
            boolean = 2,
            date = 3,
            list = 4,
            lookup = 5,
            table = 6,
            sugar = 7
        }
    }
}
