// Stand-in for the host program's category dialog and the category types that go with it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AlfrescoNetClient;

namespace PluginInterface
{
    public class MyCat
    {
        public MyCat(string id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class AlfCombo : ComboBox
    {
    }

    /// <summary>
    /// Lists the categories below a path, check boxes when multiselect, recently used first on
    /// request; with AllowNewCategory a category can be added under the path.
    /// </summary>
    public class AlfrescoLookup : Form
    {
        public delegate void RefreshCatsDelegate(AlfrescoLookup sender);
        public event RefreshCatsDelegate RefreshCatsEvent;

        AlfrescoNet alf;
        string path;
        bool multiselect;
        List<MyCat> cats = new List<MyCat>();
        string[] recentList = new string[0];
        CheckedListBox list = new CheckedListBox();
        CheckBox openRecent = new CheckBox();
        TextBox newCategory = new TextBox();
        Button add = new Button();

        public AlfrescoLookup(AlfrescoNet alf, string path, bool multiselect, string lookupName, string lookupDesc)
        {
            this.alf = alf;
            this.path = path;
            this.multiselect = multiselect;
            Text = "Categories";
            ClientSize = new Size(320, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            list.SetBounds(8, 8, 304, 224);
            list.CheckOnClick = true;
            list.ItemCheck += list_ItemCheck;
            openRecent.SetBounds(8, 238, 200, 22);
            openRecent.Text = "Recently used first";
            openRecent.CheckedChanged += delegate { ShowCats(); };
            newCategory.SetBounds(8, 266, 224, 22);
            add.SetBounds(238, 265, 74, 24);
            add.Text = "Add";
            add.Click += add_Click;
            newCategory.Visible = add.Visible = false;

            Button refresh = new Button();
            refresh.SetBounds(8, 326, 74, 26);
            refresh.Text = "Refresh";
            refresh.Click += delegate { if (RefreshCatsEvent != null) RefreshCatsEvent(this); };
            Button ok = new Button();
            ok.SetBounds(158, 326, 74, 26);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            Button cancel = new Button();
            cancel.SetBounds(238, 326, 74, 26);
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { list, openRecent, newCategory, add, refresh, ok, cancel });
        }

        /// <summary>
        /// Single choice: checking one category unchecks the others.
        /// </summary>
        void list_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!multiselect && e.NewValue == CheckState.Checked)
            {
                foreach (int i in list.CheckedIndices.Cast<int>().ToArray())
                {
                    if (i != e.Index)
                    {
                        list.SetItemChecked(i, false);
                    }
                }
            }
        }

        public static string GetName(CategoryNode node)
        {
            return node.name;
        }

        public static string GetDescription(CategoryNode node)
        {
            return node.description;
        }

        public bool AllowNewCategory
        {
            set { newCategory.Visible = add.Visible = value; }
        }

        public bool IsDirty { get; private set; }

        public bool OpenRecent
        {
            get { return openRecent.Checked; }
            set { openRecent.Checked = value; }
        }

        public string[] RecentList
        {
            set
            {
                recentList = value;
                ShowCats();
            }
        }

        public void AddCats(MyCat[] cats)
        {
            MyCat[] selected = SelectedCats;
            this.cats = new List<MyCat>(cats ?? new MyCat[0]);
            ShowCats();
            SelectedCats = selected;
        }

        public MyCat[] GetCats()
        {
            return cats.ToArray();
        }

        public MyCat[] SelectedCats
        {
            get { return list.CheckedItems.Cast<MyCat>().ToArray(); }
            set
            {
                for (int i = 0; i < list.Items.Count; i++)
                {
                    list.SetItemChecked(i, value.Any(c => c.Id == ((MyCat)list.Items[i]).Id));
                }
            }
        }

        /// <summary>
        /// Lists the categories by name, or the recently used ones first, most recent first.
        /// </summary>
        void ShowCats()
        {
            MyCat[] selected = SelectedCats;
            IEnumerable<MyCat> order = cats.OrderBy(c => c.Name);
            if (openRecent.Checked)
            {
                order = order.OrderBy(c => Array.IndexOf(recentList, c.Id) < 0 ? int.MaxValue : Array.IndexOf(recentList, c.Id));
            }
            list.Items.Clear();
            list.Items.AddRange(order.ToArray());
            SelectedCats = selected;
        }

        void add_Click(object sender, EventArgs e)
        {
            string name = newCategory.Text.Trim();
            if (name.Length == 0)
            {
                return;
            }
            MyCat cat = new MyCat(alf.AddCategory(path, name, name), name, name);
            cats.Add(cat);
            IsDirty = true;
            ShowCats();
            SelectedCats = multiselect ? SelectedCats.Concat(new[] { cat }).ToArray() : new[] { cat };
            newCategory.Text = "";
        }
    }
}
