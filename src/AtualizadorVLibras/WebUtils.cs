/*
 * Checks remote files with HTTP HEAD requests and downloads them with a 30-second request timeout.
 * Both checks swallow every failure and report false, so an unreachable server, a non-200 status
 * and a stale remote file look alike to the caller. Download errors are printed and not rethrown.
 */
using System;
using System.IO;
using System.Net;

namespace AtualizadorVLibras {
    public class TimeoutWebClient : WebClient {
        /// <summary>
        /// Sets the timeout on each request the client builds, so DownloadFile gives up after 30000
        /// ms instead of the framework default.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address) {
            var result = (HttpWebRequest)base.GetWebRequest(address);
            result.Timeout = 30000;
            return result;
        }
    }

    internal static class WebUtils {
        public static bool RemoteFileExists(string url) {
            HttpWebResponse response = null;
            var result = false;

            var request = (HttpWebRequest)WebRequest.Create(url);
            // HEAD fetches only the headers, so existence and dates are checked without
            // transferring the body.
            request.Method = "HEAD";

            try {
                response = (HttpWebResponse)request.GetResponse();
                // Statuses such as 404 make GetResponse throw, which the empty catch turns into
                // false.
                result = response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception) {
            }
            finally {
                if (response != null) response.Close();
            }

            return result;
        }

        public static bool RemoteIsNewerThanLocal(string url, string path) {
            HttpWebResponse response = null;
            var result = false;

            FileInfo fi = new FileInfo(path);

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";

            try {
                response = (HttpWebResponse)request.GetResponse();
                // A missing local file still yields a very early LastWriteTime, so any real remote
                // date counts as newer.
                result = response.LastModified > fi.LastWriteTime;
            }
            catch (Exception) {
            }
            finally {
                if (response != null) {
                    response.Close();
                }

            }

            return result;
        }

        public static void DownloadFileToPath(string url, string path) {
            try {
                using (var wc = new TimeoutWebClient()) {
                    wc.DownloadFile(url, path);
                }
            }
            catch (Exception ex) {
                // The exception is only printed, so the caller cannot tell a failed download from
                // a successful one.
                Console.WriteLine("Erro: {0}\nAperte alguma tecla para continuar.", ex);
            }
        }
    }
}
