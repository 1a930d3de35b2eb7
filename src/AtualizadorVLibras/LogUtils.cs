/*
 * Appends text lines to a log file, which File.AppendText creates when missing; each call opens
 * and closes the file, so nothing stays buffered between calls.
 */
using System;
using System.IO;

namespace AtualizadorVLibras
{
    class LogUtils
    {
        public static void WriteLineLog(string txtLog, string filePath)
        {
            Console.WriteLine(txtLog);
            using (StreamWriter sw = File.AppendText(filePath))
            {
                sw.WriteLine(txtLog);
            }
        }

        /// <summary>
        /// Same as WriteLineLog but without the console echo.
        /// </summary>
        public static void WriteLog(string txtLog, string filePath)
        {
            using (StreamWriter sw = File.AppendText(filePath))
            {
                sw.WriteLine(txtLog);
            }
        }

        public static void CreateLogFile(string filePath)
        {
            using (StreamWriter sw = File.AppendText(filePath))
            {
                sw.WriteLine("Instalação VLibras");
                sw.WriteLine(DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString());
            }
        }
    }
}
