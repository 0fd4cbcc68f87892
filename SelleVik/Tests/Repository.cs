/*
 * Sets up the one shared test fixture by building a fresh home folder, writing a supplier cache
 * into it, copying the shipped store, and starting Repository.exe under mono on a free loopback
 * port. The constructor does these steps in order and then waits for the server's first output
 * line. Client builds an AlfrescoNet for Endpoint, and Dispose kills the server. Through
 * RepositoryCollection, xUnit makes one instance for every class in the "repository" collection.
 * The assembly attribute runs all tests one after another, so they never share the server or the
 * home folder at the same time.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlfrescoNetClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelleVik.Tests
{
    /// <summary>
    /// The repository stand-in on a free loopback port with a copy of the shipped store, and the
    /// supplier cache in the tests' own home folder.
    /// </summary>
    public class Repository : IDisposable
    {
        public const string User = "admin";
        public const string Password = "secret";
        public readonly string Store;
        public readonly string Endpoint;
        readonly Process server;

        public Repository()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // This check guards the recursive delete below, so only a home folder ending in
            // sellevik-tests-home is ever wiped.
            Assert.EndsWith("sellevik-tests-home", home);
            if (Directory.Exists(home))
            {
                Directory.Delete(home, true);
            }
            string cache = Path.Combine(home, "ifresco Profiler", "SAP Demo Plugin");
            Directory.CreateDirectory(cache);
            DataTable suppliers = new DataTable("customers");
            foreach (string column in new[] { "Nummer", "Name", "Strasse", "PLZ", "Ort" })
            {
                suppliers.Columns.Add(column);
            }
            // Each row tests one rule: L300's name carries tags, L900 has no name, and the last
            // row has no number.
            suppliers.Rows.Add("L100", "Acme GmbH", "Hauptstraße 1", "10115", "Berlin");
            suppliers.Rows.Add("L300", "<b>Nordlicht</b> AG", "Hafenstraße 3", "20095", "Hamburg");
            suppliers.Rows.Add("L900", "", "Ohne Name 1", "", "");
            suppliers.Rows.Add("", "Ohne Nummer", "", "", "");
            suppliers.WriteXmlSchema(Path.Combine(cache, "Lieferanten.schema.xml"));
            suppliers.WriteXml(Path.Combine(cache, "Lieferanten.cache.xml"));

            Store = Path.Combine(home, "store");
            string here = AppDomain.CurrentDomain.BaseDirectory;
            // The path climbs five folders from the output folder. Store is only created inside
            // the loop, so it exists only if the source folder holds at least one file.
            foreach (string file in Directory.GetFiles(Path.Combine(here, "..", "..", "..", "..", "..", "stubs", "Repository", "store")))
            {
                Directory.CreateDirectory(Store);
                File.Copy(file, Path.Combine(Store, Path.GetFileName(file)));
            }
            // Port 0 lets the system pick a free port. The listener is stopped again so the server
            // process can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";
            // The arguments follow Program.Main's order: prefix, store, user, password. The paths
            // are quoted in case they contain spaces.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(here, "Repository.exe") + "\" " + prefix + " \"" + Store + "\" " + User + " " + Password)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The server prints this line only after its listener has started, so requests made
            // after the constructor find it listening.
            server.StandardOutput.ReadLine();
            // The server logs each request; reading on keeps its output pipe from filling up.
            new Thread(() => server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            Endpoint = prefix + "alfresco/api";
        }

        /// <summary>
        /// Passing any other password gives a client that the server answers with 401.
        /// </summary>
        public AlfrescoNet Client(string password = Password)
        {
            return new AlfrescoNet(Endpoint, User, password);
        }

        public void Dispose()
        {
            // The home folder and the store are left in place until the next constructor wipes
            // them.
            server.Kill();
        }
    }

    [CollectionDefinition("repository")]
    public class RepositoryCollection : ICollectionFixture<Repository>
    {
    }
}
