// Stand-in for the host program's tags panel: the repository's tags as check boxes, a box to
// type new tags (comma separated) and a refresh button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AlfrescoNetClient;

namespace PluginInterface
{
    public class TagsControl : UserControl
    {
        public delegate void RefreshTagsDelegate();
        public event RefreshTagsDelegate RefreshTags;

        FlowLayoutPanel list = new FlowLayoutPanel();
        TextBox newTagsBox = new TextBox();
        Button refresh = new Button();
        ObjectTag[] tags = null;
        ObjectTag[] newTags = null;

        public TagsControl()
        {
            refresh.Text = "Refresh";
            refresh.Dock = DockStyle.Right;
            refresh.Click += delegate { if (RefreshTags != null) RefreshTags(); };
            newTagsBox.Dock = DockStyle.Bottom;
            list.Dock = DockStyle.Fill;
            list.AutoScroll = true;
            Controls.Add(list);
            Controls.Add(newTagsBox);
            Controls.Add(refresh);
        }

        /// <summary>
        /// Lists the repository's tags; without refresh a list already loaded stays. Checked tags
        /// stay checked.
        /// </summary>
        public void LoadTags(AlfrescoNet alf, bool refresh)
        {
            if (refresh || tags == null)
            {
                tags = alf.GetTags();
            }
            List<string> checkedNames = Boxes().Where(b => b.Checked).Select(b => b.Text).ToList();
            list.Controls.Clear();
            foreach (ObjectTag tag in tags)
            {
                CheckBox box = new CheckBox();
                box.Text = tag.name;
                box.Tag = tag;
                box.AutoSize = true;
                box.Checked = checkedNames.Contains(tag.name);
                list.Controls.Add(box);
            }
        }

        IEnumerable<CheckBox> Boxes()
        {
            return list.Controls.OfType<CheckBox>();
        }

        /// <summary>
        /// The typed names that are not listed yet, as tags whose nodeRef the caller sets.
        /// </summary>
        public ObjectTag[] GetNewTags()
        {
            newTags = newTagsBox.Text.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Where(n => !Boxes().Any(b => string.Equals(b.Text, n, StringComparison.OrdinalIgnoreCase)))
                .Select(n => new ObjectTag(n, null)).ToArray();
            return newTags;
        }

        /// <summary>
        /// The checked tags and the new ones that GetNewTags gave.
        /// </summary>
        public ObjectTag[] GetTags()
        {
            return Boxes().Where(b => b.Checked).Select(b => (ObjectTag)b.Tag).Concat(newTags ?? new ObjectTag[0]).ToArray();
        }

        /// <summary>
        /// Lists the created tags, checked, and empties the box.
        /// </summary>
        public void LoadNewTags(AlfrescoNet alf, ObjectTag[] created)
        {
            tags = tags.Concat(created).ToArray();
            LoadTags(alf, false);
            foreach (CheckBox box in Boxes())
            {
                box.Checked |= created.Contains((ObjectTag)box.Tag);
            }
            newTagsBox.Text = "";
            newTags = null;
        }

        public void Clear()
        {
            foreach (CheckBox box in Boxes())
            {
                box.Checked = false;
            }
            newTagsBox.Text = "";
            newTags = null;
        }
    }
}
