/*
 * Unpacks a zip archive into a folder, decoding entry names with the current culture's OEM code
 * page. Without overwrite it defers to the framework extractor. With overwrite it walks each entry
 * itself. Each entry path must resolve inside the destination folder. Each entry's name is shown
 * on a single console line that is cleared and rewritten. Any entry failure is logged and
 * rethrown, which stops the loop and disposes the archive.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace AtualizadorVLibras {
    internal static class ZipUtils {
        /// <summary>
        /// Blanks the cursor's row by writing a window-wide run of spaces, then returns the cursor
        /// to its start so the next progress text replaces the old one.
        /// </summary>
        static void clearCurrentConsoleLine() {
            int currentLine = Console.CursorTop;
            Console.SetCursorPosition(0, Console.CursorTop);
            Console.Write(new string(' ', Console.WindowWidth));
            Console.SetCursorPosition(0, currentLine);
        }

        public static void ExtractToDirectory(string fileName, string destinationDirectoryName, bool overwrite) {
            using (ZipArchive archive = ZipFile.Open(fileName, ZipArchiveMode.Read, Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage))) {

                if (!overwrite) {
                    // The framework extractor throws if a target file already exists, so this
                    // branch only suits a fresh folder.
                    archive.ExtractToDirectory(destinationDirectoryName);
                    return;
                }

                // The trailing separator keeps the prefix check exact: with base "C:\dest\", an
                // entry resolving to "C:\dest2\x" no longer passes as inside it.
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(destinationDirectoryName) ? "." : destinationDirectoryName);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                    basePath += Path.DirectorySeparatorChar;
                }

                foreach (ZipArchiveEntry file in archive.Entries) {
                    try {
                        string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryName, file.FullName));
                        // An entry such as "..\evil.dll" resolves outside basePath and is
                        // rejected.
                        if (!completeFileName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
                            throw new IOException("Entrada fora do diretório de destino: " + file.FullName);
                        }
                        string directory = Path.GetDirectoryName(completeFileName);

                        clearCurrentConsoleLine();
                        Console.Write("\rExtraindo " + file.FullName + ".");

                        if (!Directory.Exists(directory)) {
                            Directory.CreateDirectory(directory);
                        }

                        // Directory entries have an empty Name (the full name ends in a slash), so
                        // only their folder is created.
                        if (file.Name != "") {
                            file.ExtractToFile(completeFileName, true);
                        }
                    }
                    catch (Exception ex) {
                        Console.WriteLine("Erro na extração: {0}", ex);
                        throw;
                    }
                }
            }
        }
    }
}
