/*
 * Fetches the sign dictionary and the numbered sign packages from the server, then unpacks the
 * packages. Packages are named 1.zip, 2.zip and so on, and their numbering must have no gaps.
 * Downloading stops at the first number the server lacks, and extraction stops at the first number
 * missing on disk. Zips are kept in rootPath while their contents go to extractPath. An empty file
 * named after each package number is written there after extraction and deleted when a newer zip
 * is downloaded.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace AtualizadorVLibras
{
    static class BundlesManager
    {
        /// <summary>
        /// The query text is appended to url with no separator added, so url must already end where
        /// the 'signs' segment begins; an existing dictionary.json is overwritten.
        /// </summary>
        public static void DownloadSignalsList(string url, string bundlesPath)
        {
            //URL de download da lista de sinais
            string urlPkg = url + "signs?version=2018.3.1";
            //Caminho para salvar a lista de sinais
            String jsonPath = Path.Combine(bundlesPath, "dictionary.json");

            // Errors are printed to the console and passed on, so the caller logs the failure.
            try
            {
                // This protocol setting applies to the whole process and stays in effect after
                // this method returns.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Faz o download da Lista e salva no diretório bundles
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    String json = client.DownloadString(urlPkg);
                    File.WriteAllText(jsonPath, json);
                }
            }
            catch (Exception e) { Console.WriteLine("Erro: {0}\nAperte alguma tecla para continuar.", e); throw; }
        }
        
        public static void DownloadBundlesPackages(string url, string rootPath, string extractPath)
        {
            string ext = ".zip";
            // The loop has no upper bound and ends only when the remote check for the next number
            // fails, or when a download throws and leaves the method. For example, with 1.zip to
            // 3.zip on the server it probes 1 to 4 and stops at 4.
            for (int i = 1;; i++)
            {
                Console.WriteLine("Verificando disponibilidade do arquivo " + i + ".zip dos pacotes de sinais.");
                String sUrlToBundle = url + i + ext;
                String sFilePathToDownloadTo = Path.Combine(rootPath, i + ext);

                if (WebUtils.RemoteFileExists(sUrlToBundle) == false)
                {
                    break;
                }
                else if (File.Exists(sFilePathToDownloadTo) == false) //Se o arquivo não existir
                {
                    Console.WriteLine("Baixando o arquivo " + i + ".zip do pacote de sinais.");
                    WebUtils.DownloadFileToPath(sUrlToBundle, sFilePathToDownloadTo);
                }else if (WebUtils.RemoteIsNewerThanLocal(sUrlToBundle, sFilePathToDownloadTo)) //Se o arquivo for mais antigo que a versão que está no diretório
                {
                    Console.WriteLine("Houve uma atualização no pacote: baixando nova versão do arquivo " + i + ".zip do pacote de sinais.");
                    WebUtils.DownloadFileToPath(sUrlToBundle, sFilePathToDownloadTo);
                    // Removes the empty file that ExtractBundlesPackagesOverWrite writes for this
                    // package number.
                    File.Delete(Path.Combine(extractPath, "" + i));
                }
            }
        }

        public static void ExtractBundlesPackagesOverWrite(string url, string rootPath, string extractPath)
        {
            int cont = 0;
            string ext = ".zip";
            // Counts zips from 1 until the first gap: with 1.zip, 2.zip and 4.zip present, cont
            // ends at 2 and 4.zip is not extracted.
            while(File.Exists(Path.Combine(rootPath, (cont + 1) + ext)))
            {
                cont++;
            }

            for(int i = 1; i <= cont; i++)
            {
                try
                {
                    String zipPath = Path.Combine(rootPath, i + ext);
                    Console.WriteLine("Extraindo o arquivo: " + i + ext);
                    ZipUtils.ExtractToDirectory(zipPath, extractPath, true);
                    Console.WriteLine();
                    Console.WriteLine("Extração do arquivo " + i + ext + " concluída.\n");

                    // Empty file named by the package number, written only after its extraction
                    // finished without an exception.
                    File.Create(Path.Combine(extractPath, "" + i)).Close();
                }
                catch (Exception)
                {
                    Console.WriteLine("Erro na extração do pacote " + i + ext);
                    Console.WriteLine("Deseja baixar o pacote o novamente?(s/n)");
                    string response = Console.ReadLine();
                    if (response.Contains("s") || response.Contains("S"))
                    {
                        Console.WriteLine("Tentando baixar novamente o arquivo: " + i + ext);
                        WebUtils.DownloadFileToPath(url + i + ext, Path.Combine(rootPath, i + ext));
                        // Decrementing before continue makes the loop's i++ land on the same
                        // number, so the re-downloaded package is extracted again; this repeats
                        // while the user answers with an 's' or 'S', and any other answer moves on
                        // to the next package.
                        i--;
                        continue;
                    }
                }
            }
        }
    }
}
