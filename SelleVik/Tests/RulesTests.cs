/*
 * Checks the rules the plug-in's jobs rest on, using the shared repository fixture. Some tests
 * feed hand-written form definition JSON to MetadataControl. Others open the plug-in through
 * Opened and drive its Metadata fields, and the last ones test CustomerData and HtmlRemoval. Where
 * layout or focus matters, the control is put on a shown Form first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SearchData.Tests;
using Xunit;

namespace SelleVik.Tests
{
    /// <summary>
    /// The rules that the plug-in's jobs rest on.
    /// </summary>
    [Collection("repository")]
    public class RulesTests
    {
        readonly Repository repository;

        public RulesTests(Repository repository)
        {
            this.repository = repository;
        }

        [Fact]
        public void CreateMetadataReadsListConstraintsAndSkipsWhatItCannotShow()
        {
            // The sorted list "B|Beta", "A|Alpha", "|x", "C" is expected to give { "A", "B" }. The
            // part before '|' is kept, "|x" (empty code) and "C" (no '|') are dropped, and the
            // result is sorted.
            string json = @"{""data"":{""definition"":{""fields"":[
                {""type"":""property"",""name"":""may:kind"",""label"":""Art"",""dataType"":""text"",""mandatory"":true,
                 ""constraints"":{""type"":""LIST"",""parameters"":{""sorted"":true,""allowedValues"":[""B|Beta"",""A|Alpha"",""|x"",""C""]}}},
                {""type"":""property"",""name"":""may:region"",""label"":""Region"",""dataType"":""text"",
                 ""constraints"":{""type"":""LIST"",""parameters"":{""allowedValues"":[""A|Alpha""]}}},
                {""type"":""property"",""name"":""may:count"",""label"":""Anzahl"",""dataType"":""int""},
                {""type"":""association"",""name"":""may:link"",""dataType"":""text""},
                {""type"":""property"",""name"":""may:other"",""label"":""Anderes"",""dataType"":""text""}]}}}";
            MetadataControl control = new MetadataControl();
            // The dictionary maps may:region to "table::". That turns the field into a lookup with
            // that string as Constraints, even though the definition gives it a list.
            control.CreateMetadata(null, null, json, new[] { "may:kind", "may:region", "may:count", "may:link" }, new Metadata[0],
                new Dictionary<string, string> { { "may:region", "table::" } });
            Metadata kind = control.GetMetadata("may:kind");
            Assert.Equal(Metadata.Type.list, kind.MetaType);
            Assert.Equal(new[] { "A", "B" }, (string[])kind.Constraints);
            Assert.True(kind.Mandatory);
            Assert.Equal(Metadata.Type.lookup, control.GetMetadata("may:region").MetaType);
            Assert.Equal("table::", control.GetMetadata("may:region").Constraints);
            // may:count (int) and may:link (association) are requested but get no Metadata.
            // may:other is defined but not requested, so it gets none either.
            Assert.Null(control.GetMetadata("may:count"));
            Assert.Null(control.GetMetadata("may:link"));
            Assert.Null(control.GetMetadata("may:other"));
        }

        [Fact]
        public void OnlyFieldsOfRegisteredNamespacesAreExported()
        {
            using (Form form = new Form())
            {
                MetadataControl control = new MetadataControl();
                form.Controls.Add(control);
                form.Show();
                // Only "may" is registered, so cm:title must be left out of the export.
                control.AddNamespace("may", "urn:may");
                string json = @"{""data"":{""definition"":{""fields"":[
                    {""type"":""property"",""name"":""cm:title"",""dataType"":""text""},
                    {""type"":""property"",""name"":""may:zip"",""dataType"":""text""}]}}}";
                control.CreateMetadata(null, null, json, new[] { "cm:title", "may:zip" }, new Metadata[0], new Dictionary<string, string>());
                control.CreateUI();
                control.GetMetadata("may:zip").Value = "10115";
                AlfrescoNetClient.MetaData exported = control.GetMetadata().Single();
                // The exported name drops the "may:" prefix, and Model holds the namespace URI
                // registered for it.
                Assert.Equal("zip", exported.Name);
                Assert.Equal("10115", exported.Value);
                Assert.Equal("urn:may", exported.Model);
            }
        }

        [Fact]
        public void CreateUIBuildsTheFieldsThatExistWithTheFrozenOnesAboveTheRest()
        {
            using (Form form = new Form())
            {
                MetadataControl control = new MetadataControl();
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.Show();
                string json = @"{""data"":{""definition"":{""fields"":[
                    {""type"":""property"",""name"":""may:number"",""label"":""Nummer"",""dataType"":""text"",""mandatory"":true},
                    {""type"":""property"",""name"":""may:paid"",""label"":""Bezahlt"",""dataType"":""boolean""},
                    {""type"":""property"",""name"":""may:note"",""label"":""Notiz"",""dataType"":""text""}]}}}";
                // may:missing has no definition and is expected to be skipped.
                control.CreateMetadata(null, null, json, new[] { "may:paid", "may:missing", "may:number", "may:note" }, new Metadata[0], new Dictionary<string, string>());
                control.GetMetadata("may:number").Frozen = true;
                control.CreateUI();
                // Lets the shown form process pending messages before positions are compared.
                Application.DoEvents();
                // may:number is mandatory and still empty, so the check fails until it gets a
                // value.
                Assert.False(control.CheckMandatory());
                control.GetMetadata("may:number").Value = "4711";
                Assert.True(control.CheckMandatory());
                // The frozen field stands above the scrolling panel, not behind it.
                Panel panel = Ui.Get<Panel>(control, "panelMetadata");
                Assert.True(panel.Top >= control.GetMetadata("may:number").control.Bottom);
                // A boolean's empty label was never added, so only its box moves to the end.
                Metadata paid = control.GetMetadata("may:paid");
                Ui.Call(paid, "SetLast");
                Assert.Equal(panel.Controls.Count - 1, panel.Controls.GetChildIndex(paid.control));

                // With no definition at all there is nothing to build.
                MetadataControl empty = new MetadataControl();
                form.Controls.Add(empty);
                // A definition-less answer builds no fields, so no mandatory field can be empty.
                empty.CreateMetadata(null, null, @"{""data"":{}}", new[] { "may:number" }, new Metadata[0], new Dictionary<string, string>());
                empty.CreateUI();
                Assert.True(empty.CheckMandatory());
            }
        }

        [Fact]
        public void TheAmountTakesDigitsAndOneCommaAndDropsTextThatIsNoNumber()
        {
            using (Opened o = new Opened(repository))
            {
                Metadata amount = o["may:recordAmount"];
                TextBox box = (TextBox)amount.control;
                box.Text = "12";
                // Sends one key to the field's key handler and returns Handled, which is true when
                // the key is refused.
                Func<char, bool> refused = delegate (char c)
                {
                    KeyPressEventArgs e = new KeyPressEventArgs(c);
                    Ui.Call(amount, "t_KeyPress", box, e);
                    return e.Handled;
                };
                Assert.False(refused('5'));
                Assert.False(refused(','));
                Assert.True(refused('a'));
                // Only the comma counts as the decimal separator, so '.' is refused like a letter.
                Assert.True(refused('.'));
                box.Text = "12,5";
                // A second comma is refused once the text already holds one, and "12,5" then reads
                // as 12.5.
                Assert.True(refused(','));
                Assert.Equal(12.5, amount.Value);

                box.Text = "12,5,0";
                // Leaving the box with text that is no number empties it and sets the value to
                // 0.0.
                Ui.Call(amount, "t_Leave", box, EventArgs.Empty);
                Assert.Equal("", box.Text);
                Assert.Equal(0.0, amount.Value);
            }
        }

        [Fact]
        public void ClearingADateFollowsItsValueType()
        {
            using (Opened o = new Opened(repository))
            {
                Metadata date = o["may:recordDate"];
                // With "1year", ClearFields sets the date one year ahead. Only the date part is
                // compared.
                date.ValueType = "1year";
                o.Plugin.ClearFields();
                Assert.StartsWith(DateTime.Now.AddYears(1).ToString("yyyy-MM-dd"), (string)date.Value);
                date.ValueType = "empty";
                o.Plugin.ClearFields();
                // With "empty", ClearFields sets this fixed value, and the picker shows it blank
                // through a single-space format.
                Assert.Equal("1899-12-30T00:00:00.000+00:00", date.Value);
                // No date is shown blank, a date as it is.
                DateTimePicker picker = (DateTimePicker)date.control;
                Assert.Equal(" ", picker.CustomFormat);
                date.Value = new DateTime(2014, 3, 5);
                Assert.Equal("dd MM yyyy", picker.CustomFormat);
            }
        }

        [Fact]
        public void AFailedUploadAnswersAnExclamationMarkAndTheMessage()
        {
            using (Opened o = new Opened(repository))
            {
                // The fields are filled so the upload gets past the field checks. Deleting the
                // document then makes the upload itself fail.
                o.Fill();
                System.IO.File.Delete(o.Plugin.DocumentPath);
                string id = o.Plugin.Upload(null);
                Assert.StartsWith("!", id);
                Assert.Contains(System.IO.Path.GetFileName(o.Plugin.DocumentPath), id);
            }
        }

        [Fact]
        public void ToDataTableHasAColumnForEveryKey()
        {
            // Columns appear in the order keys are first met: "code" from row one, then "name"
            // from row two. A cell a row lacks is DBNull, and an empty list gives no columns.
            DataTable table = CustomerData.ToDataTable(new List<Dictionary<string, string>>
            {
                new Dictionary<string, string> { { "code", "L1" } },
                new Dictionary<string, string> { { "name", "B" }, { "code", "L2" } }
            });
            Assert.Equal(new[] { "code", "name" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal(DBNull.Value, table.Rows[0]["name"]);
            Assert.Equal("B", table.Rows[1]["name"]);
            Assert.Empty(CustomerData.ToDataTable(new List<Dictionary<string, string>>()).Columns);
        }

        [Fact]
        public void TheCachedSupplierListIsAddedWithoutTagsKnownCodesOrRowsWithoutCodeOrName()
        {
            CustomerData data = new CustomerData();
            // Read("") loads the supplier cache that the fixture wrote into the home folder.
            data.Read("");
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>
            {
                new Dictionary<string, string> { { "code", "L100" }, { "name", "Acme" } }
            };
            // L100 is already in the list, L900 has no name and the last row has no code, so only
            // L300 is added. Its name has the tags stripped, keyName is "code - name", and
            // location comes from Ort.
            data.AddTo(list);
            Dictionary<string, string> added = list.Skip(1).Single();
            Assert.Equal("L300", added["code"]);
            Assert.Equal("Nordlicht AG", added["name"]);
            Assert.Equal("L300 - Nordlicht AG", added["keyName"]);
            Assert.Equal("Hamburg", added["location"]);
            Assert.Equal("a c d", HtmlRemoval.StripTagsCharArray("a <b>c</b> d"));
        }
    }
}
