/*
 * Runs BundlesManager, ZipUtils and LogUtils against a LocalServer and fresh temporary folders, so
 * no test shares files with another. The download tests steer behaviour through what the server
 * holds and through local file timestamps compared with the server's Last-Modified header. They
 * check the resulting files, marker files and the list of GET requests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace AtualizadorVLibras.Tests
{
    public class BundlesTests
    {
        [Fact]
        public void DownloadSignalsListWritesTheDictionaryInUtf8OverAnOlderOne()
        {
            string bundles = LocalServer.TempDir();
            string dictionary = Path.Combine(bundles, "dictionary.json");
            // The old content is longer than the new list, so a write that left the file's tail in
            // place would fail the final Equal.
            File.WriteAllText(dictionary, "[\"uma lista antiga e bem mais longa que a nova\"]");
            using (var server = new LocalServer())
            {
                // The key is the path and query without the leading slash, so the request must be
                // exactly "signs?version=2018.3.1" relative to the base URL.
                server.Files["signs?version=2018.3.1"] = Encoding.UTF8.GetBytes("[\"AÇÃO\",\"ÁRVORE\"]");
                BundlesManager.DownloadSignalsList(server.Url, bundles);
                // A base URL the server does not know gets 404, which surfaces as WebException,
                // and the earlier download must still be intact afterwards.
                Assert.Throws<WebException>(() => BundlesManager.DownloadSignalsList(server.Url + "nada/", bundles));
            }
            Assert.Equal("[\"AÇÃO\",\"ÁRVORE\"]", File.ReadAllText(dictionary, Encoding.UTF8));
        }

        [Fact]
        public void DownloadBundlesPackagesFetchesNewAndUpdatedBundlesUpToTheFirstGap()
        {
            string root = LocalServer.TempDir();
            string bundles = Directory.CreateDirectory(Path.Combine(root, "Bundles")).FullName;
            // 1.zip is dated long before the server's Last-Modified, which is set when the server
            // is created, so it counts as outdated.
            File.WriteAllText(Path.Combine(root, "1.zip"), "antigo");
            File.SetLastWriteTimeUtc(Path.Combine(root, "1.zip"), new DateTime(2000, 1, 1));
            File.WriteAllText(Path.Combine(root, "2.zip"), "atual");
            // 2.zip is an hour ahead of the server's date, so it counts as current and must be
            // left alone.
            File.SetLastWriteTimeUtc(Path.Combine(root, "2.zip"), DateTime.UtcNow.AddHours(1));
            // The marker for 1 must be removed because 1.zip is replaced. The marker for 2 must
            // survive because 2.zip is kept.
            File.Create(Path.Combine(bundles, "1")).Close();
            File.Create(Path.Combine(bundles, "2")).Close();
            using (var server = new LocalServer())
            {
                // There is no 4.zip on the server, so the scan must stop there and never reach
                // 5.zip.
                foreach (int i in new[] { 1, 2, 3, 5 })
                    server.Files[i + ".zip"] = Encoding.ASCII.GetBytes("pacote " + i);
                BundlesManager.DownloadBundlesPackages(server.Url, root, bundles);
                // Only GETs are recorded, so 2.zip does not appear. 1.zip is stale and 3.zip is
                // new.
                Assert.Equal(new[] { "1.zip", "3.zip" }, server.Downloads);
            }
            Assert.Equal("pacote 1", File.ReadAllText(Path.Combine(root, "1.zip")));
            Assert.False(File.Exists(Path.Combine(bundles, "1")));
            Assert.Equal("atual", File.ReadAllText(Path.Combine(root, "2.zip")));
            Assert.True(File.Exists(Path.Combine(bundles, "2")));
            Assert.Equal("pacote 3", File.ReadAllText(Path.Combine(root, "3.zip")));
            Assert.False(File.Exists(Path.Combine(root, "5.zip")));
        }

        [Fact]
        public void ExtractBundlesPackagesOverWriteStopsAtTheFirstMissingZip()
        {
            string root = LocalServer.TempDir();
            string bundles = Directory.CreateDirectory(Path.Combine(root, "Bundles")).FullName;
            foreach (int i in new[] { 1, 2, 4 })
                File.WriteAllBytes(Path.Combine(root, i + ".zip"), LocalServer.Zip("sinal" + i + "/anim.bin"));

            // No LocalServer is started here, so only the zips already on disk can be used.
            BundlesManager.ExtractBundlesPackagesOverWrite("http://127.0.0.1:9/", root, bundles);

            // GetFiles lists files only, so the extracted sinal folders are excluded. Markers
            // exist for 1 and 2 but not for 4, because the missing 3.zip ends extraction.
            Assert.Equal(new[] { "1", "2" }, Directory.GetFiles(bundles).Select(Path.GetFileName).OrderBy(n => n));
            Assert.True(File.Exists(Path.Combine(bundles, "sinal1", "anim.bin")));
            Assert.True(File.Exists(Path.Combine(bundles, "sinal2", "anim.bin")));
            Assert.False(Directory.Exists(Path.Combine(bundles, "sinal4")));
        }

        [Fact]
        public void ExtractToDirectoryOverwritesNestedFilesAndKeepsEntriesInsideTheDestination()
        {
            string root = LocalServer.TempDir();
            string destination = Path.Combine(root, "destino");
            Directory.CreateDirectory(Path.Combine(destination, "a", "b"));
            // An older file at a nested path is placed first, to show that extraction overwrites
            // it.
            File.WriteAllText(Path.Combine(destination, "a", "b", "c.txt"), "conteúdo antigo");
            string zip = Path.Combine(root, "pacote.zip");
            File.WriteAllBytes(zip, LocalServer.Zip("a/b/c.txt", "d/e.txt"));

            ZipUtils.ExtractToDirectory(zip, destination, true);

            // The Zip helper writes each entry's name as its content, so this text proves the new
            // entry replaced the old one.
            Assert.Equal("a/b/c.txt", File.ReadAllText(Path.Combine(destination, "a", "b", "c.txt")));
            Assert.Equal("d/e.txt", File.ReadAllText(Path.Combine(destination, "d", "e.txt")));
            // The zip is closed after extraction, so it can be written again.
            File.WriteAllBytes(zip, LocalServer.Zip("d/e.txt", "../fora.txt"));
            // Holding e.txt open with FileShare.None makes the overwrite fail, and the failure
            // must surface as IOException.
            using (File.Open(Path.Combine(destination, "d", "e.txt"), FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.Throws<IOException>(() => ZipUtils.ExtractToDirectory(zip, destination, true));
            // Once the lock is released, the "../fora.txt" entry still raises IOException. The
            // next line confirms that nothing was written above the destination.
            Assert.Throws<IOException>(() => ZipUtils.ExtractToDirectory(zip, destination, true));
            Assert.False(File.Exists(Path.Combine(root, "fora.txt")));
        }

        [Fact]
        public void LogFileKeepsTheHeaderAndAppendsEveryLine()
        {
            string log = Path.Combine(LocalServer.TempDir(), "Instalacao.log");
            LogUtils.CreateLogFile(log);
            LogUtils.WriteLineLog("primeira", log);
            LogUtils.WriteLog("segunda", log);

            string[] lines = File.ReadAllLines(log);
            Assert.Equal(4, lines.Length);
            Assert.Equal("Instalação VLibras", lines[0]);
            Assert.Equal(new[] { "primeira", "segunda" }, lines.Skip(2));
        }
    }
}
