/*
 * Checks Requirements against real process state (PATH, JAVA_HOME, registry keys, the desktop) and
 * the interactive prompt for corrupt bundles. Every test that changes a variable or Console.In
 * saves the old value and restores it in finally, so a failing assertion does not leak state into
 * later tests. The Java checks use a jre8 folder found relative to the test binaries.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace AtualizadorVLibras.Tests
{
    /// <summary>
    /// Tests that change PATH, JAVA_HOME, the registry, the desktop or the console input, which
    /// the whole process shares, so xunit must not run them side by side.
    /// </summary>
    public class ProcessStateTests
    {
        /// <summary>
        /// Five levels up from the test output directory, then stubs/jre8, whose bin folder holds
        /// java.exe.
        /// </summary>
        static readonly string Jre8 = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "jre8"));

        [Fact]
        public void JavaIsFoundOnPathAndOnlyVersion8IsAccepted()
        {
            // An empty folder goes first on PATH, so the search must skip it and find java.exe in
            // the second entry.
            string empty = LocalServer.TempDir();
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                Environment.SetEnvironmentVariable("PATH", empty + Path.PathSeparator + Path.Combine(Jre8, "bin"));
                string java = Requirements.checkJavaIsInstalled();
                Assert.Equal(Path.Combine(Jre8, "bin", "java.exe"), java);
                // The java.exe found there must print a quoted version starting with 1.8 on
                // standard error.
                Assert.True(Requirements.checkJavaVersion(java));

                Environment.SetEnvironmentVariable("PATH", empty);
                // With only the empty folder on PATH, the search returns null.
                Assert.Null(Requirements.checkJavaIsInstalled());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // This expects /usr/bin/java to exist and to report a version other than 1.8.
            Assert.False(Requirements.checkJavaVersion("/usr/bin/java"));
        }

        [Fact]
        public void JavaHomeMustHoldBinJavaExeAndIsLogged()
        {
            string log = Path.Combine(LocalServer.TempDir(), "Instalacao.log");
            string javaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
            try
            {
                Environment.SetEnvironmentVariable("JAVA_HOME", Jre8);
                Assert.True(Requirements.checkJavaHomeVariable(log));
                // The log line holds the variable's value, so the folder path must appear in the
                // log.
                Assert.Contains(Jre8, File.ReadAllText(log));

                // Setting null removes the variable, so IsNullOrEmpty makes the check fail.
                Environment.SetEnvironmentVariable("JAVA_HOME", null);
                Assert.False(Requirements.checkJavaHomeVariable(log));
            }
            finally
            {
                Environment.SetEnvironmentVariable("JAVA_HOME", javaHome);
            }
        }

        [Fact]
        public void CheckVersionIsTrueOnlyForTheSameTextInBothFiles()
        {
            string dir = LocalServer.TempDir();
            string shipped = Path.Combine(dir, "version.json");
            string installed = Path.Combine(dir, "installed.json");
            File.WriteAllText(shipped, "{\"version\":\"6.0.0\"}");
            // With the installed file still missing, the result is false before either file is
            // read.
            Assert.False(Requirements.CheckVersion(shipped, installed));
            File.WriteAllText(installed, "{\"version\":\"5.1.0\"}");
            Assert.False(Requirements.CheckVersion(shipped, installed));
            // Only an exact text match, here a byte copy, gives true.
            File.Copy(shipped, installed, true);
            Assert.True(Requirements.CheckVersion(shipped, installed));
        }

        [Fact]
        public void UninstallGuidRunsTheRegisteredUninstallerSilentlyAndWaits()
        {
            string dir = LocalServer.TempDir();
            string uninstaller = Path.Combine(dir, "unins000.exe");
            string record = Path.Combine(dir, "args.txt");
            // The script sleeps before recording its arguments, so the file only exists right
            // after the call if UninstallGUID waited for the process.
            File.WriteAllText(uninstaller, "#!/bin/sh\nsleep 1\necho \"$*\" > '" + record + "'\n");
            Process.Start("chmod", "+x " + uninstaller).WaitForExit();
            // A random key name keeps the test from touching any real uninstall entry.
            string guid = "{" + Guid.NewGuid() + "}_is1";
            string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + guid;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
                key.SetValue("UninstallString", "\"" + uninstaller + "\"");
            try
            {
                Requirements.UninstallGUID(guid);
                Assert.Equal("/VERYSILENT /SUPPRESSMSGBOXES /NORESTART", File.ReadAllText(record).Trim());

                File.Delete(record);
                // An unknown key must return without running anything, so no record file appears.
                Requirements.UninstallGUID("{" + Guid.NewGuid() + "}_is1");
                Assert.False(File.Exists(record));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(keyPath);
            }
        }

        [Fact]
        public void ResetEnvVarStoresBothFoldersAsUserVariables()
        {
            string app = LocalServer.TempDir();
            string python = LocalServer.TempDir();
            Requirements.ResetEnvVar(app, python);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Environment"))
            {
                Assert.Equal(app, key.GetValue("VLIBRAS_PATH"));
                Assert.Equal(python, key.GetValue("VLIBRAS_PYTHON"));
            }
        }

        [Fact]
        public void CreateShortcutsSavesADesktopShortcutToTheApplication()
        {
            string app = LocalServer.TempDir();
            string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "VLibras.lnk");
            // Deleting an earlier shortcut ensures the assertion reads a file this call wrote.
            File.Delete(shortcut);
            Requirements.CreateShortcuts(app);
            // Only checks that the executable path appears in the saved file.
            Assert.Contains(Path.Combine(app, "VLibras.exe"), File.ReadAllText(shortcut));
        }

        [Fact]
        public void CorruptBundleIsSkippedOnNoAndDownloadedAgainOnYes()
        {
            string root = LocalServer.TempDir();
            string bundles = Directory.CreateDirectory(Path.Combine(root, "Bundles")).FullName;
            // Both local zips are unreadable, but the server only holds 2.zip.
            File.WriteAllText(Path.Combine(root, "1.zip"), "corrompido");
            File.WriteAllText(Path.Combine(root, "2.zip"), "corrompido");
            TextReader input = Console.In;
            using (var server = new LocalServer())
            {
                server.Files["2.zip"] = LocalServer.Zip("sinal2/anim.bin");
                try
                {
                    // The first answer, "n", declines re-downloading 1.zip. The second, "s",
                    // accepts it for 2.zip.
                    Console.SetIn(new StringReader("n\ns\n"));
                    BundlesManager.ExtractBundlesPackagesOverWrite(server.Url, root, bundles);
                }
                finally
                {
                    Console.SetIn(input);
                }
                // Only the accepted package is fetched.
                Assert.Equal(new[] { "2.zip" }, server.Downloads);
            }
            // The skipped package gets no marker. The re-downloaded one is extracted and marked.
            Assert.False(File.Exists(Path.Combine(bundles, "1")));
            Assert.True(File.Exists(Path.Combine(bundles, "2")));
            Assert.True(File.Exists(Path.Combine(bundles, "sinal2", "anim.bin")));
        }
    }
}
