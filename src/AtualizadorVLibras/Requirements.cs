using System;
using System.Diagnostics;
using System.IO;
using IWshRuntimeLibrary;
using Microsoft.Win32;

namespace AtualizadorVLibras
{
    /// <summary>
    /// Checks the Java prerequisites and performs the system changes of the installation: removal
    /// of the discontinued release, the environment variables and the desktop shortcut.
    /// </summary>
    static class Requirements
    {
        // Retorna o caminho do primeiro java.exe encontrado no PATH, ou null
        public static string checkJavaIsInstalled()
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            foreach (string folder in path.Split(Path.PathSeparator))
            {
                if (folder.Trim() == "")
                    continue;
                string javaPath = Path.Combine(folder.Trim(), "java.exe");
                if (File.Exists(javaPath))
                    return javaPath;
            }
            return null;
        }

        // "java -version" escreve a versão na saída de erro, por exemplo: java version "1.8.0_381"
        public static bool checkJavaVersion(string javaPath)
        {
            ProcessStartInfo info = new ProcessStartInfo(javaPath, "-version");
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output.Contains("\"1.8");
            }
        }

        public static bool checkJavaHomeVariable(string logFilePath)
        {
            string javaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
            LogUtils.WriteLog("JAVA_HOME: " + javaHome, logFilePath);
            return !string.IsNullOrEmpty(javaHome) && File.Exists(Path.Combine(javaHome, "bin", "java.exe"));
        }

        // Compara o arquivo de versão da instalação com o arquivo de versão instalado
        public static bool CheckVersion(string shippedVersionFile, string installedVersionFile)
        {
            if (!File.Exists(shippedVersionFile) || !File.Exists(installedVersionFile))
                return false;
            return File.ReadAllText(shippedVersionFile) == File.ReadAllText(installedVersionFile);
        }

        // Executa o desinstalador registrado com a chave guid, se existir
        public static void UninstallGUID(string guid)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + guid))
            {
                if (key == null)
                    return;
                string uninstaller = ((string)key.GetValue("UninstallString")).Trim('"');
                Console.WriteLine("Desinstalando versão descontinuada: " + uninstaller);
                using (Process process = Process.Start(uninstaller, "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART"))
                {
                    process.WaitForExit();
                }
            }
        }

        // Variáveis de ambiente do usuário, guardadas em HKEY_CURRENT_USER\Environment
        public static void ResetEnvVar(string appFolder, string pythonFolder)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Environment"))
            {
                key.SetValue("VLIBRAS_PATH", appFolder);
                key.SetValue("VLIBRAS_PYTHON", pythonFolder);
            }
        }

        public static void CreateShortcuts(string appFolder)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string exePath = Path.Combine(appFolder, "VLibras.exe");
            WshShell shell = new WshShell();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(Path.Combine(desktop, "VLibras.lnk"));
            shortcut.TargetPath = exePath;
            shortcut.WorkingDirectory = appFolder;
            shortcut.IconLocation = exePath;
            shortcut.Description = "VLibras";
            shortcut.Save();
        }
    }
}
