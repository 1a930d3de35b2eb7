/*
 * Runs the VLibras installation as a fixed sequence. It creates the data folders under local
 * application data, starts a timestamped log and requires a usable Java setup. It then extracts
 * the bundled VLibras and portable Python when their version files call for it, removes a
 * discontinued install, and sets environment variables and shortcuts. Finally it downloads the
 * sign dictionary and sign packages and extracts them. Only the Java checks end the process early,
 * with exit code 2; every later step catches its own exception, logs it, waits for a key press and
 * lets the next step run.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace AtualizadorVLibras
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            //Url para download dos arquivos
            string urlInstall = ConfigurationManager.AppSettings["urlInstall"];
            // Both values come from the application config file; AppSettings yields null for a
            // missing key, and the values are later used as URL prefixes by string concatenation.
            string dictionaryUrl = ConfigurationManager.AppSettings["dictionaryUrl"];
            
            // Caminho do diretório da instalação durante a extração
            string currentdir = Directory.GetCurrentDirectory();
            // Caminho do LocalAppData(%localappdata%)
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Caminho do diretório aonde serão instalados os dados
            string rootPath = Path.Combine(localAppData, "VLibras");
            // Caminho do diretório aonde o VLibras será armazenado
            string vLibrasFolder = Path.Combine(rootPath, "VLibras");
            // Caminho do diretório aonde os pacotes de linguagem de sinais serão armazenados
            string bundlesPath = Path.Combine(rootPath, "Bundles");
            // Caminho do diretório aonde o Python Portátil será armazenado
            string pythonFolder = Path.Combine(rootPath, "Python");
            // Caminho do diretório aonde o log será armazenado
            string logFolder = Path.Combine(rootPath, "Log");
            //Arquivos de versão presentes na Instalação
            string versionFileName = "version.json";
            string versionPythonFileName = "versionPython.json";
            //Arquivos de instalação
            string vLibrasZipPath = "VLIBRAS.zip";
            // These zip and version file names are relative and are combined with currentdir, the
            // working directory, so the program must be started from the folder that holds them.
            string pyPortZipPath = "python.zip";

            // Directory.CreateDirectory also creates missing parents, so this first call creates
            // rootPath along with the VLibras folder.
            if (!Directory.Exists(vLibrasFolder))
                Directory.CreateDirectory(vLibrasFolder);

            if (!Directory.Exists(bundlesPath))
                Directory.CreateDirectory(bundlesPath);

            if (!Directory.Exists(pythonFolder))
                Directory.CreateDirectory(pythonFolder);

            if (!Directory.Exists(logFolder))
                Directory.CreateDirectory(logFolder);

            //Cria o arquivo de log com o nome: Instalação Data Horário
            var logFileName = "Instalacao " + DateTime.Now.ToString().Replace('/', '-').Replace(':',',') + ".log";

            // logFileName uses DateTime.Now.ToString(), whose format follows the current culture;
            // '/' and ':' are replaced because Windows file names cannot contain them, so a value
            // shaped dd/MM/yyyy HH:mm:ss becomes dd-MM-yyyy HH,mm,ss, and a second run within the
            // same second appends to the same file.
            var filePath = Path.Combine(logFolder, logFileName);
            LogUtils.CreateLogFile(filePath);
            
            // A null path means Java was not found; a non-null path must still pass the version
            // check below.
            var javaPath = Requirements.checkJavaIsInstalled();
            //Verificando se o Java está instalado
            Console.WriteLine("Verificando se o JAVA está instalado...");
            if (javaPath != null)
            {
                if (Requirements.checkJavaVersion(javaPath))
                {
                    LogUtils.WriteLineLog("O JAVA está instalado.",filePath);
                }
                else
                {
                    LogUtils.WriteLineLog("O JAVA instalado é uma versão diferente da 8",filePath);
                    MessageBox.Show("Por favor, antes de fazer a instalação  do VLibras," +
                                    " instale o JAVA versão 8. Reinicie o computador após" +
                                    " a instalação do JAVA","Erro durante instalação");
                    // Environment.Exit ends the process here with code 2, so none of the later
                    // steps run.
                    Environment.Exit(2);
                }
            }
            else
            {
                LogUtils.WriteLineLog("O JAVA não está instalado\n",filePath);
                MessageBox.Show("Por favor, antes de fazer a instalação  do VLibras," +
                                " instale o JAVA versão 8. Reinicie o computador após" +
                                " a instalação do JAVA","Erro durante instalação");
                Environment.Exit(2);
            }

            Console.WriteLine("Verificando se o ambiente JAVA foi configurado corretamente...");
            // On failure the JavaDialog is shown modally and the process exits with code 2 only
            // after the user closes it.
            if (Requirements.checkJavaHomeVariable(filePath))
            {
                LogUtils.WriteLineLog("O ambiente JAVA está configurado corretamente.",filePath);
            }
            else
            {
                LogUtils.WriteLineLog("O ambiente JAVA não está configurado corretamente.",filePath);
                JavaDialog javaDialog = new JavaDialog();
                javaDialog.ShowDialog();
                Environment.Exit(2);
            }

            //Verificando se o VLibras tem alguma atualização
            LogUtils.WriteLineLog("\nExtração do vlibras:",filePath);
            // Extraction runs when CheckVersion returns false for the installer's version.json
            // against the one in the VLibras folder; the version file is copied only after the
            // extraction succeeds, so a failed extraction does not record the new version in that
            // folder.
            if (!Requirements.CheckVersion(Path.Combine(currentdir, versionFileName), Path.Combine(vLibrasFolder, versionFileName)))
            {
                try
                {
                    ZipUtils.ExtractToDirectory(Path.Combine(currentdir, vLibrasZipPath), vLibrasFolder, true);
                    File.Copy(Path.Combine(currentdir, versionFileName), Path.Combine(vLibrasFolder, versionFileName),
                        true);
                    LogUtils.WriteLineLog("Extração VLibras concluída.",filePath);
                }
                catch
                {
                    // The failure is logged and installation continues after a key press.
                    LogUtils.WriteLineLog("Erro na extração do VLibras. Aperte alguma tecla para continuar.",filePath);
                    Console.ReadKey();
                }

                Console.WriteLine();
            }

            //Verificando se o Python Portátil tem atualização
            LogUtils.WriteLineLog("\nExtraindo cópia portátil do python.",filePath);
            // Same version-gated extraction as for VLibras, using versionPython.json and the
            // portable Python archive.
            if (!Requirements.CheckVersion(Path.Combine(currentdir, versionPythonFileName), Path.Combine(pythonFolder, versionPythonFileName)))
            {
                try
                {
                    ZipUtils.ExtractToDirectory(Path.Combine(currentdir, pyPortZipPath), pythonFolder, true);
                    File.Copy(Path.Combine(currentdir, versionPythonFileName), Path.Combine(pythonFolder, versionPythonFileName), true);
                    LogUtils.WriteLineLog("Extração Python concluída.",filePath);
                }
                catch
                {
                    LogUtils.WriteLineLog("Erro na extração do Python. Aperte alguma tecla para continuar.",filePath);
                    Console.ReadKey();
                }

                Console.WriteLine();
            }

            //Verificando se existe alguma versão descontinuada na máquina e desinstalando
            LogUtils.WriteLineLog("\nVerificando se há versões descontinuadas do VLibras.",filePath);
            try
            {
                // The key string is passed unchanged to UninstallGUID; any exception is logged and
                // installation continues.
                string guid = "{84B73167-EF7F-42BB-9CCD-E1A8E2C53659-vlibras}_is1";
                Requirements.UninstallGUID(guid);
            }
            catch (Exception e)
            {
                LogUtils.WriteLineLog("Erro na desinstalação do VLibras descontinuado\nErro: " + e + "\nAperte alguma tecla para continuar.",filePath);
                Console.ReadKey();
            }
            


            LogUtils.WriteLineLog("Checando as variáveis de ambiente.",filePath);
            try
            {
                // Runs after both extractions and receives the VLibras and Python folders.
                Requirements.ResetEnvVar(vLibrasFolder, pythonFolder);
                LogUtils.WriteLineLog("Variáveis de ambiente configuradas com sucesso.",filePath);
            }
            catch (Exception e)
            {
                LogUtils.WriteLineLog("Erro ao configurar as variáveis de ambiente: " + e + "\nAperte alguma tecla para continuar.", filePath);
                Console.ReadKey();
            }

            //Cria o atalho do VLibras
            LogUtils.WriteLineLog("Criando atalho do vlibras.",filePath);
            try
            {
                Requirements.CreateShortcuts(vLibrasFolder);
            }
            catch(Exception e)
            {
                LogUtils.WriteLineLog("Erro na criação do atalho do VLibras " + e + "\nAperte alguma tecla para continuar.", filePath);
                Console.ReadKey();
            }
            
            //Faz o download da lista de sinais
            LogUtils.WriteLineLog("Baixando lista de sinais",filePath);
            try
            {
                // A failed dictionary download does not stop the package download below.
                BundlesManager.DownloadSignalsList(dictionaryUrl, bundlesPath);
                LogUtils.WriteLineLog("Lista de sinais baixado com sucesso.", filePath);
            }
            catch(Exception e)
            {
                LogUtils.WriteLineLog("Erro no download da lista de sinais.\n" + e + "\nAperte alguma tecla para continuar.",filePath);
                Console.ReadKey();
            }

            //Download dos pacotes de sinais
            LogUtils.WriteLineLog("\nBaixando pacote de sinais:\n",filePath);
            try
            {
                // Zips are saved in rootPath; bundlesPath is only where the per-package marker
                // files are removed.
                BundlesManager.DownloadBundlesPackages(urlInstall, rootPath, bundlesPath);
                LogUtils.WriteLineLog("Pacote de sinais baixado com sucesso.",filePath);
            }
            catch (Exception e)
            {
                LogUtils.WriteLineLog("Erro no download do pacote de sinais.\n" + e + "\nAperte alguma tecla para continuar.",filePath);
                Console.ReadKey();
            }

            //Extração do pacote de sinais
            LogUtils.WriteLineLog("\nExtraindo os pacotes de sinais:\n",filePath);
            try
            {
                // Extracts into bundlesPath the zips that the previous step left in rootPath;
                // urlInstall is passed again so a package whose extraction fails can be
                // re-downloaded, and the method may block on console input asking whether to
                // retry.
                BundlesManager.ExtractBundlesPackagesOverWrite(urlInstall, rootPath, bundlesPath);
                LogUtils.WriteLineLog("Pacote de sinais extraído com sucesso.",filePath);
            }catch (Exception e)
            {
                LogUtils.WriteLineLog("Erro na extração: " + e,filePath);
                Console.ReadKey();
            }
            
            Console.WriteLine("Pré-requisitos verificados.");
            // Shown whenever this point is reached, including when earlier steps caught and logged
            // errors.
            MessageBox.Show("Instalação concluída", "Operação concluída");
        }
    }
}
