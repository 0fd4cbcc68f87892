/*
 * Tests lookup fields that MetadataControl builds from a map of property name to a colon-separated
 * lookup string. Lookups turns the map's keys into a JSON field definition, hosts a control
 * filling the given form, and runs CreateMetadata and then CreateUI against the shared repository.
 * Category lookups fill a combo or open a dialog that can create new categories, and both keep
 * settings under the current user's registry. Table lookups take values that the caller supplies.
 * Cached reads those settings back.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using PluginInterface;
using SearchDataComponents;
using SearchData.Tests;
using Xunit;

namespace SelleVik.Tests
{
    /// <summary>
    /// Lookup fields that a caller configures through CreateMetadata's lookups: categories of the
    /// repository and tables that the caller fills.
    /// </summary>
    [Collection("repository")]
    public class LookupTests
    {
        // The lookup string is split at colons, so its path names the categories without prefixes.
        const string Regions = "/generalclassifiable/Regions";
        /// <summary>
        /// Shared by every class in the "repository" collection, whose tests xUnit does not run in
        /// parallel.
        /// </summary>
        readonly Repository repository;

        public LookupTests(Repository repository)
        {
            this.repository = repository;
        }

        static string Field(string name)
        {
            // A text property whose label is its own name.
            return "{\"type\":\"property\",\"name\":\"" + name + "\",\"label\":\"" + name + "\",\"dataType\":\"text\"}";
        }

        MetadataControl Lookups(Form form, Dictionary<string, string> lookups)
        {
            string[] names = lookups.Keys.ToArray();
            string json = "{\"data\":{\"definition\":{\"fields\":[" + string.Join(",", names.Select(Field)) + "]}}}";
            MetadataControl control = new MetadataControl();
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            // The metadata is created before the UI, in the order every test here depends on.
            control.CreateMetadata(new Plugin(), repository.Client(), json, names, new Metadata[0], lookups);
            control.CreateUI();
            return control;
        }

        static string Cached(string field, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Northwind Software\ifresco Profiler\" + field))
            {
                // Returns null when no such value is stored under the key.
                return (string)key.GetValue(value, null);
            }
        }

        [Fact]
        public void CategoriesComeFromTheRepositoryIntoACombo()
        {
            using (Form form = new Form())
            {
                MetadataControl control = Lookups(form, new Dictionary<string, string> { { "may:region", "cat::" + Regions } });
                Metadata region = control.GetMetadata("may:region");
                // A "cat" lookup with an empty middle part yields a combo.
                Assert.IsType<AlfCombo>(region.control);
                region.Value = "asia";
                // The combo matches the typed value to a category name ignoring case and keeps the
                // category's spelling.
                Assert.Equal("Asia", region.Value);
                // The lookup's path is cached under the field's key.
                Assert.Equal(Regions, Cached(@"Cats\may:region", "path"));
            }
            using (Form form = new Form())
            {
                // A path that the repository does not know leaves the combo empty.
                MetadataControl control = Lookups(form, new Dictionary<string, string> { { "may:area", "cat::/generalclassifiable/Nowhere" } });
                Metadata area = control.GetMetadata("may:area");
                area.Value = "asia";
                // With no categories to match, the value ends up empty.
                Assert.Equal("", area.Value);
            }
        }

        [Fact]
        public void TheCategoryDialogPicksSeveralAndAddsNewCategories()
        {
            using (Form form = new Form())
            {
                MetadataControl control = Lookups(form, new Dictionary<string, string> { { "may:regions", "cat:mw:" + Regions } });
                Metadata regions = control.GetMetadata("may:regions");
                Button button = Ui.Get<Button>(regions, "button");
                string title = Ui.OnDialog(() => button.PerformClick(), delegate (Form f)
                {
                    AlfrescoLookup lookup = (AlfrescoLookup)f;
                    // Picks the existing Europe category and adds Oceania before closing the
                    // dialog with OK.
                    lookup.SelectedCats = lookup.GetCats().Where(c => c.Name == "Europe").ToArray();
                    Ui.Get<TextBox>(lookup, "newCategory").Text = "Oceania";
                    Ui.Get<Button>(lookup, "add").PerformClick();
                    f.DialogResult = DialogResult.OK;
                });
                Assert.Equal("Categories - may:regions", title);
                // The value lists the chosen names joined by a comma and a space, the new one
                // included.
                Assert.Equal("Europe, Oceania", regions.Value);
                MyCat oceania = regions.SelectedCats.Single(c => c.Name == "Oceania");
                // The new category exists in the repository under the Regions path, with the id
                // the control reports.
                Assert.Contains(repository.Client().CategoryFromPath(Regions).GetSubCategories(), c => c.reference.uuid == oceania.Id);
                // The recently used list is cached with the new id first.
                Assert.StartsWith(oceania.Id + ",", Cached("Recent", "may:regions"));
            }
        }

        [Fact]
        public void TableLookupsTakeTheValuesTheCallerSets()
        {
            using (Form form = new Form())
            {
                MetadataControl control = Lookups(form, new Dictionary<string, string> { { "may:costCentre", "table::" } });
                Metadata centre = control.GetMetadata("may:costCentre");
                DataTable values = new DataTable();
                values.Columns.Add("centre");
                values.Rows.Add("4000 Vertrieb");
                values.Rows.Add("5000 Einkauf");
                centre.SetValues(values);
                // A table lookup shows a NewSearch filled with the caller's values.
                NewSearch ns = (NewSearch)centre.control;
                ns.SetValue("5000 Einkauf");
                Assert.Equal("5000 Einkauf", centre.Value);
                ns.SetValue("5000");
                // A prefix of a value is not a whole cell, so the field stays empty.
                Assert.Equal("", centre.Value);
            }
        }
    }
}
