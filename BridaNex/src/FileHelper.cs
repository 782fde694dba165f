/*
 * Reads parameter files into a deduplicated list or a name-to-number map, deletes files and folder
 * trees, probes folder write access, copies configuration files from a global settings location
 * into per-user folders, and opens paths through the shell. The two readers follow one pattern:
 * read line by line, skip blank lines, keep the first occurrence of each name compared
 * case-insensitively, and log when nothing usable was read. GetParametersMapFromFile hands each
 * line to one of two private parsers, chosen by the separator. CheckWritePermissions converts
 * failures into thrown exceptions and StartProcess lets them propagate; the other methods log
 * failures, swallow them or report them as a return value.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace BridaNex
{
    public class FileHelper
    {
        /// <summary>
        /// It reads a file and returns a list of strings
        /// </summary>
        /// <param name="filePath">The path to the file you want to read.</param>
        /// <param name="invalidChars">A list of characters that are not allowed in the file.</param>
        /// <returns>
        /// A list of strings.
        /// </returns>
        public static List<string> GetParameterListFromFile(string filePath, char[] invalidChars)
        {
            // Case-insensitive set: if "ABC" and "abc" appear on separate lines, only the first
            // one read is kept. A line that differs from an earlier one only in surrounding spaces
            // is dropped too, because lines are trimmed before adding.
            HashSet<string> hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // Records whether any line was rejected, so the "may be empty" message at the end
                // is only logged when the file yielded nothing, not when every line was rejected.
                bool isInvalid = false;
                StreamReader sr = new StreamReader(filePath);
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    if (String.IsNullOrWhiteSpace(line))
                        continue;
                    line = line.Trim();
                    // A line holding any of invalidChars is logged with its first offending
                    // character and left out entirely; reading continues with the next line.
                    int index = line.IndexOfAny(invalidChars);

                    if (index > -1)
                    {
                        isInvalid = true;
                        char invalidChar = line[index];
                        Helper.Logger.Log(
                            $"Invalid character: {invalidChar} in Line {line}\nFile name: {filePath}");
                    }
                    else
                    {
                        hashSet.Add(line);
                    }
                }

                sr.Close();

                if (!isInvalid && hashSet.Count == 0)
                {
                    Helper.Logger.Log("The file " + filePath + " could not be read correctly. It may be empty.");
                }
            }
            catch (Exception e)
            {
                // On an I/O error the lines gathered before the failure are still returned, so a
                // missing file yields an empty list rather than an exception.
                Helper.Logger.Log("Cannot load file " + filePath + ":\n " + e.Message);
            }

            // The list follows the set's enumeration order, which is not guaranteed to match the
            // order of lines in the file.
            return hashSet.ToList();
        }

        /// <summary>Returns the names and values read from a file</summary>
        /// <returns>
        /// A dictionary of names and values.
        /// </returns>
        public static Dictionary<string, double> GetParametersMapFromFile(string filePath, char separator)
        {
            // Same case-insensitive key rule as the list reader. Both parsers check ContainsKey
            // first, so the first value read for a name wins.
            Dictionary<string, double> dictionary = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            try
            {
                string line;

                StreamReader sr = new StreamReader(filePath);
                while ((line = sr.ReadLine()) != null)
                {
                    // Only a space separator selects the transmittance parser. Every other
                    // separator value selects the comma parser, which always splits on ','.
                    if (separator == ' ')
                    {
                        ParseGlazingTransmittanceValues(line, dictionary);
                    }
                    else
                    {
                        ParseCommaSeparatedValues(line, dictionary);
                    }
                }

                sr.Close();

                if (dictionary.Count == 0)
                {
                    Helper.Logger.Log("The file " + filePath + " could not be read correctly. It may be empty.");
                }

            }
            catch (Exception e)
            {
                // Any exception discards the entries parsed so far and returns an empty map,
                // unlike the list reader, which keeps what it read.
                dictionary = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                Helper.Logger.Log("Cannot load file " + filePath + ": " + e.Message);
            }
            return dictionary;
        }

        /// <summary>
        /// Deletes all files in the specified folders that match the specified search patterns.
        /// </summary>
        /// <param name="folders">The folders to search for files in.</param>
        /// <param name="searchpatterns">The file extensions to search for.</param>
        public static void DeleteFiles(string[] folders, string[] searchpatterns)
        {
            // Each folder has its own try block. A failure such as a locked file stops the
            // remaining deletions in that folder, but the next folder is still processed.
            foreach (string folder in folders)
            {
                try
                {
                    var dir = new DirectoryInfo(folder);
                    // A folder that does not exist is skipped without logging.
                    if (!dir.Exists)
                    {
                        continue;
                    }

                    foreach (string searchpattern in searchpatterns)
                    {
                        foreach (var file in dir.EnumerateFiles(searchpattern))
                        {
                            file.Delete();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Helper.Logger.Log(e, "You may ignore this error", LogCategory.Error);
                }
            }
        }
        /// <summary>
        /// Deletes folders and its content
        /// </summary>
        /// <param name="directoryInfo">The DirectoryInfo object that represents the target directory.</param>
        /// <param name="deleteFolders">A boolean value that determines whether to delete the folders or not.</param>
        public static void DeleteFolderRecursively(DirectoryInfo directoryInfo, Boolean deleteFolders)
        {
            // Every failure is swallowed. Because each recursive call has its own catch, a
            // subfolder that fails does not stop its siblings; the parent's own Delete then fails
            // quietly on the non-empty folder.
            try
            {
                // Files go first, then subfolders depth-first, then the folder itself.
                // DirectoryInfo.Delete without the recursive flag requires an empty directory, so
                // this order is what lets the final Delete succeed. With deleteFolders false only
                // files are removed, and the empty directory tree stays.
                foreach (FileInfo file in directoryInfo.GetFiles())
                {
                    file.Delete();
                }

                foreach (DirectoryInfo subDirectory in directoryInfo.GetDirectories())
                {
                    DeleteFolderRecursively(subDirectory, deleteFolders);
                }

                if (deleteFolders)
                {
                    directoryInfo.Delete();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Probes access by actually writing and then deleting a small file in folderPath, so it
        /// either returns true or throws, never false. An existing file of the same name would be
        /// overwritten and removed. The thrown exception carries only a message, without the
        /// original exception attached.
        /// </summary>
        public static bool CheckWritePermissions(string folderPath)
        {
            try
            {
                string sellarioTestFile = Path.Combine(folderPath, "sellarioTest.txt");
                File.WriteAllText(sellarioTestFile, "sellario write permission test");
                File.Delete(sellarioTestFile);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                throw new Exception("No Write permission for " + folderPath);
            }
            catch (Exception)
            {
                throw new Exception("Error when checking write permission for " + folderPath);
            }
        }

        /// <summary>
        /// Takes the first two comma-separated fields as name and number: "Glass A", 6.0 gives the
        /// key Glass A with the value 6. Extra columns are ignored, a line without a comma is
        /// skipped, and the number is parsed with the current culture's format.
        /// </summary>
        private static void ParseCommaSeparatedValues(string line, Dictionary<string, double> dict)
        {
            if (String.IsNullOrWhiteSpace(line))
                return;
            line = line.Trim();
            string[] split = line.Split(',');
            if (split.Length > 1)
            {
                string name = split[0].Replace("\"", "").Trim();
                if (dict.ContainsKey(name))
                    return;

                if (double.TryParse(split[1].Trim(), out var thickness))
                {
                    dict.Add(name, thickness);
                }
            }
        }

        /// <summary>
        /// Expects the number first and the name after it. Tracing "14.89 Clear Float": the first
        /// space-separated token, 14.89, parses, and the trimmed line starts with it, so the key is
        /// the rest, " Clear Float", with its leading space kept. A bare "14.89" leaves an empty
        /// name and becomes "14.89 No Name". A line that begins with a space has an empty first
        /// token and is skipped.
        /// </summary>
        private static void ParseGlazingTransmittanceValues(string line, Dictionary<string, double> dict)
        {
            if (String.IsNullOrWhiteSpace(line))
                return;
            string[] split = line.Split(' '); // "	14.89"
            if (split.Length == 0)
                return;
            string val = split[0];
            var name = line.Trim();
            if (double.TryParse(val, out var transmittance))
            {
                // A tab-indented line such as "\t14.89 X" still parses, because TryParse accepts
                // leading white space. However, the trimmed line no longer starts with the
                // tab-prefixed token, so the whole trimmed line "14.89 X" becomes the key.
                if (name.StartsWith(val))
                {
                    name = name.Substring(val.Length);
                }

                if (String.IsNullOrWhiteSpace(name))
                {
                    name = $"{transmittance} No Name";
                }

                if (!dict.ContainsKey(name))
                {

                    dict.Add(name, transmittance);
                }
            }
        }

        /// <summary>
        /// Runs two independent steps, each in its own try so a failure in the first still lets the
        /// second run. First, when the lastUpdateTime.txt stamp in the global settings Temp Files
        /// folder differs from the one in the temp folder, the files listed in dllnames.txt are
        /// copied from ProgramData to the matching roaming AppData location. The global stamp is
        /// then copied over the local one, so this copy happens once per change. Second, the whole
        /// global settings folder is copied into the config folder.
        /// </summary>
        public static void CopyConfigFilesToAppData()
        {
            try
            {
                bool fileNamesHasChanged = true;
                var globalDirFile = System.IO.Path.Combine(Helper.GetConfigGlobalSettingsFolder(), "Temp Files",
                    "lastUpdateTime.txt");
                var appFile = System.IO.Path.Combine(Helper.GetTempFolder(), "lastUpdateTime.txt");

                // Copying is requested only when both stamps exist and their text differs; if
                // either file is missing, nothing is copied in this step.
                if (System.IO.File.Exists(globalDirFile) && System.IO.File.Exists(appFile))
                {
                    var contentGlobal = System.IO.File.ReadAllText(globalDirFile);
                    var contentApp = System.IO.File.ReadAllText(appFile);

                    if (contentGlobal == contentApp)
                    {
                        fileNamesHasChanged = false;
                    }
                }
                else
                {
                    fileNamesHasChanged = false;
                }

                if (fileNamesHasChanged)
                {
                    var allFiles = System.IO.Path.Combine(Helper.GetConfigGlobalSettingsFolder(), "Temp Files",
                        "TempDlls", "dllnames.txt");
                    // The list is looked up in the global settings folder first, then in the
                    // config folder.
                    if (!System.IO.File.Exists(allFiles))
                    {
                        allFiles = System.IO.Path.Combine(Helper.GetConfigFolder(), "Temp Files", "TempDlls",
                            "dllnames.txt");
                    }

                    if (System.IO.File.Exists(allFiles))
                    {
                        var ApplicationData = System.Environment.GetFolderPath(System.Environment.SpecialFolder
                            .ApplicationData);
                        var ProgramData = System.Environment.GetFolderPath(System.Environment.SpecialFolder
                            .CommonApplicationData);


                        string line;
                        using (StreamReader sr = new StreamReader(allFiles))
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (!String.IsNullOrWhiteSpace(line))
                            {
                                // Field 0 is the file name, field 1 the directory containing the
                                // %ProgramData% token, and field 3 a flag that must equal true,
                                // ignoring case. Lines with fewer than four fields are skipped.
                                string[] files = line.Split(':');
                                if (files.Length >= 4)
                                {
                                    string fileName = files[0];
                                    string newDir = files[1];
                                    string proKey = files[3];
                                    if (newDir.Contains("%ProgramData%") && proKey.IsSameAs("true"))
                                    {
                                        string oldPath = System.IO.Path.Combine(
                                            newDir.Replace("%ProgramData%", ProgramData),
                                            fileName);
                                        if (System.IO.File.Exists(oldPath))
                                        {
                                            // A trailing Config folder is dropped for the
                                            // destination. For example, a line whose fields are
                                            // a.xml, %ProgramData%\X\Config and true copies
                                            // ProgramData\X\Config\a.xml to roaming
                                            // AppData\X\a.xml. Replace removes every \Config
                                            // occurrence in the path, not only the last one.
                                            if (newDir.EndsWith("Config"))
                                            {
                                                newDir = newDir.Replace("\\Config", "");
                                            }
                                            else if (newDir.EndsWith("Config\\"))
                                            {
                                                newDir = newDir.Replace("\\Config\\", "");
                                            }

                                            string newPath =
                                                System.IO.Path.Combine(
                                                    newDir.Replace("%ProgramData%", ApplicationData),
                                                    fileName);

                                            // The destination folder is created first because
                                            // File.Copy does not create directories; an existing
                                            // destination file is overwritten.
                                            System.IO.Directory.CreateDirectory(System.IO.Directory
                                                .GetParent(newPath).FullName);

                                            System.IO.File.Copy(oldPath, newPath, true);
                                        }
                                    }
                                }
                            }
                        }

                        // The stamp is updated only after the whole list has been processed. If a
                        // copy above throws, this line is skipped and the next call tries again;
                        // if the list file is missing, the stamp is never copied and the check
                        // fires on every call.
                        System.IO.File.Copy(globalDirFile, appFile, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "", LogCategory.Any);
            }

            try
            {
                System.IO.DirectoryInfo fromFolder =
                    new System.IO.DirectoryInfo(Helper.GetConfigGlobalSettingsFolder());
                System.IO.DirectoryInfo toFolder = new System.IO.DirectoryInfo(Helper.GetConfigFolder());

                // Runs on every call, regardless of the stamp check.
                if (System.IO.Directory.Exists(fromFolder.FullName))
                {
                    System.IO.Directory.CreateDirectory(toFolder.FullName);
                    Helper.CopyFilesRecursively(fromFolder, toFolder, false, true);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "", LogCategory.Any);
            }
        }

        /// <summary>
        /// Returns true when the file is gone afterwards, whether or not it existed, and false only
        /// when deletion threw.
        /// </summary>
        public static bool DeleteFile(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                return true;
            }
            try
            {
                System.IO.File.Delete(filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// UseShellExecute makes the shell open the path with its associated program, so a folder
        /// opens in the file browser and a document in its viewer. The working directory is the
        /// software folder from Helper, and exceptions from Process.Start are not caught.
        /// </summary>
        public static void StartProcess(string folderPath)
        {
            var procStartInfo = new System.Diagnostics.ProcessStartInfo(folderPath)
            {
                UseShellExecute = true,
                WorkingDirectory = Helper.GetSoftwareFolder()
            };
            System.Diagnostics.Process.Start(procStartInfo);
        }
    }
}
