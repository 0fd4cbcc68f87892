/*
 * Loads supplier rows from the Lieferanten worksheet of an Excel workbook through the Jet OLE DB
 * provider and keeps them in a DataTable. The same table is mirrored as an XML schema file and an
 * XML data file under the user's personal folder. Read chooses between that cache and the
 * workbook. RefreshDataTable reads the workbook and rewrites both cache files. AddTo turns each
 * row into a dictionary and merges it into a caller's list. RefreshCache and xmlLoaded are static,
 * so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Data.OleDb;

namespace SelleVik
{
    public class CustomerData
    {
        /// <summary>
        /// Both cache files live in the same folder, and RefreshDataTable creates that folder when
        /// it is missing.
        /// </summary>
        private string xmlCachePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ifresco Profiler\SAP Demo Plugin\Lieferanten.cache.xml";
        private string xmlSchemaPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ifresco Profiler\SAP Demo Plugin\Lieferanten.schema.xml";
        /// <summary>
        /// Holds the rows that AddTo reads. It starts empty, so AddTo adds nothing when every load
        /// attempt fails.
        /// </summary>
        private DataTable data = new DataTable();

        /// <summary>
        /// The columns are the union of all keys across the dictionaries. A dictionary that lacks a
        /// key leaves that cell as DBNull. For example, {a:1} and {a:2, b:3} give columns a and b,
        /// with rows (1, DBNull) and (2, 3). An empty list gives a table with no columns, and a
        /// null list throws.
        /// </summary>
        public static DataTable ToDataTable(List<Dictionary<string, string>> list)
        {
            DataTable result = new DataTable();
            if (list.Count == 0)
                return result;

            var columnNames = list.SelectMany(dict => dict.Keys).Distinct();
            result.Columns.AddRange(columnNames.Select(c => new DataColumn(c)).ToArray());
            foreach (Dictionary<string, string> item in list)
            {
                var row = result.NewRow();
                foreach (var key in item.Keys)
                {
                    row[key] = item[key];
                }
                result.Rows.Add(row);
            }
            return result;
        }

        /// <summary>
        /// Cleared after the first successful workbook refresh made through Read. While
        /// RefreshCache stays set, the workbook is therefore reread at most once per process, and
        /// later Read calls go back to the cache.
        /// </summary>
        private static bool xmlLoaded = true;

        public static bool RefreshCache
        {
            get;
            set;
        }

        public void Read(string file)
        {
            // Both cache files must exist before the cache is tried at all. If either is missing,
            // only the workbook is read, and any failure is swallowed, leaving data as it was.
            if (File.Exists(xmlCachePath) && File.Exists(xmlSchemaPath))
            {
                // A requested refresh reads the workbook. If the workbook fails, the cache files
                // are loaded instead.
                if (RefreshCache && xmlLoaded)
                {
                    try
                    {
                        RefreshDataTable(file);
                        xmlLoaded = false;
                    }
                    catch
                    {
                        // The workbook could not be read, so the cache serves.
                        try
                        {
                            data.ReadXmlSchema(xmlSchemaPath);
                            data.ReadXml(xmlCachePath);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // Without a pending refresh the cache is preferred. If reading it throws, the
                    // workbook is the fallback, and a failure there is ignored as well.
                    try
                    {
                        data.ReadXmlSchema(xmlSchemaPath);
                        data.ReadXml(xmlCachePath);

                    }
                    catch
                    {
                        try
                        {

                            RefreshDataTable(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                try
                {
                    RefreshDataTable(file);
                }
                catch
                {
                }
            }
        }


        public void RefreshDataTable(string file)
        {
            // Only the empty string returns early. A null file reaches the connection builder.
            if (file == "")
                return;

            OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
            builder.Provider = "Microsoft.Jet.OLEDB.4.0";
            builder.DataSource = file;
            builder["Extended Properties"] = "Excel 8.0";
            string conn = builder.ConnectionString;
            // The bracketed name with a trailing $ is Jet's syntax for a whole worksheet, so every
            // row of the Lieferanten sheet is read.
            OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM [Lieferanten$]", conn);

            DataSet ds = new DataSet();

            da.Fill(ds, "customers");

            // The cache is written only after a successful fill; errors leave the old table and
            // files unchanged and reach the caller.
            data = ds.Tables["customers"];

            // The cache folder is created on first write, because WriteXmlSchema cannot write into
            // a missing directory.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(xmlCachePath)))
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(xmlCachePath));

            data.WriteXmlSchema(xmlSchemaPath);
            data.WriteXml(xmlCachePath);
        }


        /// <summary>
        /// Reads the first five columns by position as code, name, street, zip and location, so a
        /// table with fewer columns throws. Each value goes through HtmlRemoval.StripTagsCharArray,
        /// then line feeds become spaces and the result is trimmed. A row is appended only when its
        /// code matches no "code" value already in the list and both code and name are non-empty.
        /// Rows added earlier in the same call also count, so a repeated code in the sheet is added
        /// once. For example, " K1 " with "Foo\nBar" gives code "K1", name "Foo Bar" and keyName
        /// "K1 - Foo Bar". The list passed in is changed in place and returned.
        /// </summary>
        public List<Dictionary<string, string>> AddTo(List<Dictionary<string, string>> list)
        {
            if (data != null && data.Rows.Count > 0)
            {
                foreach (DataRow dr in data.Rows)
                {
                    string shortKey = dr[0].ToString();
                    string companyName = dr[1].ToString();
                    string street = dr[2].ToString();
                    string zip = dr[3].ToString();
                    string location = dr[4].ToString();
                    shortKey = shortKey.Trim();
                    shortKey = HtmlRemoval.StripTagsCharArray(shortKey);
                    companyName = HtmlRemoval.StripTagsCharArray(companyName);
                    street = HtmlRemoval.StripTagsCharArray(street);
                    zip = HtmlRemoval.StripTagsCharArray(zip);
                    location = HtmlRemoval.StripTagsCharArray(location);

                    shortKey = shortKey.Replace("\n", " ");
                    shortKey = shortKey.Trim();
                    // Looks up the code after HTML stripping and line-break cleanup, in the form
                    // that the list holds.
                    List<string> existing = list.SelectMany(x => x).Where(x => x.Key == "code" && x.Value == shortKey).Select(x => x.Value).Distinct().ToList();
                    companyName = companyName.Replace("\n", " ");
                    companyName = companyName.Trim();
                    street = street.Replace("\n", " ");
                    street = street.Trim();
                    zip = zip.Replace("\n", " ");
                    zip = zip.Trim();
                    location = location.Replace("\n", " ");
                    location = location.Trim();

                    if (existing.Count == 0)
                    {
                        Dictionary<string, string> row = new Dictionary<string, string>();
                        // New entries carry an empty id.
                        row.Add("id", "");
                        row.Add("code", shortKey);
                        row.Add("name", companyName);
                        row.Add("keyName", string.Format("{0} - {1}", shortKey, companyName));
                        row.Add("street", street);
                        row.Add("zip", zip);
                        row.Add("location", location);
                        if (shortKey != "" && companyName != "")
                            list.Add(row);
                    }

                }
            }

            return list;
        }
    }
}
