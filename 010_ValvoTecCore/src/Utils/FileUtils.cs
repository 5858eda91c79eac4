/*
 * Gathers file-system helpers for recordings and the local SQL Server Compact database. They cover
 * free-space and folder-size queries, a check for paths under a folder at the system drive root,
 * and builders for unique recording file paths in a year/month/day tree. They also handle backup,
 * repair and size checks for DatabaseContext.sdf, and look up translated strings from
 * culture-specific semicolon-separated CSV files. Each method is static and independent. Repair
 * and backup rely on the DataDirectory AppDomain value being set before they run.
 */
using NLog;
using System;
using System.Data.SqlServerCe;
using System.IO;
using ValvoTec.Model.Devices;
using System.Text;
using System.Globalization;

namespace ValvoTec.Core.Utils
{
    public static class FileUtils
    {
        private static Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the free bytes on the drive that holds path. It returns -1 when the drive is not
        /// ready or the path cannot be resolved; for example, a relative path has no root, so
        /// DriveInfo rejects it.
        /// </summary>
        public static long GetFreeDiskSize(string path)
        {
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
                if (drive.IsReady)
                {
                    return drive.AvailableFreeSpace;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error to get drive information. Exception: {0}. Message: {1}", e, e.Message);
                return -1;
            }
        }

        public static bool RepairDatabase()
        {
            string connectionString = "Data Source=|DataDirectory|DatabaseContext.sdf";
            try
            {
                // Repairs the database in place, keeping the rows that can be recovered. Any
                // failure is swallowed and reported only through the false return value.
                new SqlCeEngine(connectionString).Repair(connectionString, RepairOption.RecoverCorruptedRows);
                _logger.Debug("Bench repair completed successfully.");
                return true;
            }
            catch (Exception e)
            {
                _logger.Debug("Bank repair failed.");
                return false;
            }
        }

        //In Windows XP, Vista, 2003 and below the All Users folder is on the system drive (ie C:/)
        //WindowsDrive is like C:/
        public static bool IsPathInsideDisallowedFolder(string selectedPath, string disallowedFolderName)
        {
            // Blank input counts as no match rather than as an error.
            if (string.IsNullOrWhiteSpace(selectedPath) || string.IsNullOrWhiteSpace(disallowedFolderName))
            {
                return false;
            }

            // Builds the forbidden folder at the root of the system drive: root C:\ plus
            // ProgramData gives C:\ProgramData. GetFullPath also turns the selected path into
            // absolute form, so relative input and '..' segments are compared correctly.
            string allUsersPath = Path.GetFullPath(Path.Combine(Path.GetPathRoot(Environment.SystemDirectory) ?? string.Empty, disallowedFolderName));
            string fullSelectedPath = Path.GetFullPath(selectedPath);

            // A prefix match alone would accept C:\ProgramData2, so the next character must be the
            // end of the string or a directory separator. Thus C:\ProgramData and C:\ProgramData\x
            // match, but C:\ProgramData2 does not. Case is ignored.
            return fullSelectedPath.StartsWith(allUsersPath, StringComparison.OrdinalIgnoreCase) &&
                   (fullSelectedPath.Length == allUsersPath.Length || fullSelectedPath[allUsersPath.Length] == Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Sums file sizes in bytes, recursing through every subdirectory. A path that is a file
        /// returns its length, and a missing path returns 0. Access errors while listing are not
        /// caught and reach the caller.
        /// </summary>
        public static long GetFolderSize(string path)
        {
            if (!Directory.Exists(path))
            {
                if (File.Exists(path))
                {
                    var file = new FileInfo(path);
                    return file.Length;
                }

                return 0;
            }

            long currentSize = 0;
            var currentDirectory = new DirectoryInfo(path);

            foreach (var file in currentDirectory.GetFiles())
            {
                currentSize += file.Length;
            }

            foreach (var dir in currentDirectory.GetDirectories())
            {
                currentSize += GetFolderSize(dir.FullName);
            }

            return currentSize;
        }

        /// <summary>
        /// Builds a recording path of the form
        /// basePath\yyyy\MM\dd\[customEvent-]DeviceName-Ch.Number-ChannelName-yyyy-MM-dd-HH-mm-ss.extension.
        /// It creates the day folder on the way so the caller can write to it directly.
        /// </summary>
        public static string GetFilePath(Channel channel, string basePath, DateTime time, string extension = "dav", string customEvent = "")
        {
            string fileName;
            if (!string.IsNullOrEmpty(customEvent))
            {
                fileName = $"{customEvent}-{channel.Device.Name}-Ch.{channel.Number}-{channel.Name}-{time.ToString("yyyy-MM-dd-HH-mm-ss")}";
            }
            else
            {
                fileName = $"{channel.Device.Name}-Ch.{channel.Number}-{channel.Name}-{time.ToString("yyyy-MM-dd-HH-mm-ss")}";
            }

            // Replaces the characters " : < > | / ? * with hyphens so device and channel names
            // cannot break the path. The time part needs no cleaning because its format uses only
            // hyphens.
            fileName = System.Text.RegularExpressions.Regex.Replace(fileName, "[\":<>\\|/?*]", "-");

            basePath = Path.Combine(basePath, time.ToString("yyyy"), time.ToString("MM"), time.ToString("dd"));

            // Creates every missing level of the year/month/day tree, and does nothing when the
            // folder already exists.
            Directory.CreateDirectory(basePath);

            //Checks if the file path exists, and if yes, add a number to the end
            string filepath = Path.Combine(basePath, $"{fileName}.{extension}");
            // If name.dav exists, tries name (1).dav, then name (2).dav, and so on until a free
            // name is found.
            for (int i = 1; File.Exists(filepath); i++)
            {
                filepath = Path.Combine(basePath, $"{fileName} ({i}).{extension}");
            }

            return filepath;
        }

        public static string GetFileName(string filePath)
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Keeps the folder and base name and swaps the extension. The dot is added here, so
        /// extention is passed without one.
        /// </summary>
        public static string ChangeExtension(string filePath, string extention)
        {
            return Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + "." + extention);
        }

        /// <summary>
        /// Returns filepath unchanged when nothing exists there; otherwise counts upward until it
        /// finds a free name.
        /// </summary>
        public static string GetUniqueFilePath(string filepath)
        {
            if (File.Exists(filepath))
            {
                string folderpath = Path.GetDirectoryName(filepath);
                string filename = System.Text.RegularExpressions.Regex.Replace(Path.GetFileNameWithoutExtension(filepath), "[\":<>\\|/?*]", "-");
                string filenameExtension = Path.GetExtension(filepath);
                int i = 1;
                // Matched against the whole path, so a path that already ends in ' (n).ext'
                // continues from n. For C:\v\a (3).dav, group 1 is C:\v\a and counting resumes at
                // 3, giving C:\v\a (4).dav. Without a match counting starts at 1, so the first
                // candidate is name (2).ext.
                var m = System.Text.RegularExpressions.Regex.Match(filepath, @"(.+) \((\d+)\)\.\w+");
                if (m.Success)
                {
                    filename = m.Groups[1].Value;
                    i = int.Parse(m.Groups[2].Value);
                }
                do
                {
                    i++;
                    filepath = Path.Combine(folderpath, $"{filename} ({i}){filenameExtension}");
                }
                while (File.Exists(filepath));
            }
            return filepath;
        }

        /// <summary>
        /// Copies DatabaseContext.sdf to DatabaseContext.&lt;suffix&gt;.sdf in the same
        /// DataDirectory, overwriting an earlier copy with that suffix; the default gives
        /// DatabaseContext.temp.sdf. DataDirectory must be set in the AppDomain, otherwise ToString
        /// on the null value throws.
        /// </summary>
        public static void BackupDatabase(string backupSuffix = "temp")
        {
            string folderPath = AppDomain.CurrentDomain.GetData("DataDirectory").ToString();

            var databaseFilePath = Path.Combine(folderPath, $"DatabaseContext.{"sdf"}");

            var databaseBackupFileName = $"DatabaseContext.{backupSuffix}.{"sdf"}";

            var databaseTemporaryFilePath = Path.Combine(folderPath, databaseBackupFileName);

            File.Copy(databaseFilePath, databaseTemporaryFilePath, true);
        }

        /// <summary>
        /// Removes the copy named by the same suffix rule as BackupDatabase. A missing copy is not
        /// an error.
        /// </summary>
        public static void DeleteDatabaseBackup(string backupSuffix = "temp")
        {
            string folderPath = AppDomain.CurrentDomain.GetData("DataDirectory").ToString();

            var databaseBackupFileName = $"DatabaseContext.{backupSuffix}.{"sdf"}";

            var databaseTemporaryFilePath = Path.Combine(folderPath, databaseBackupFileName);

            if (File.Exists(databaseTemporaryFilePath))
            {
                File.Delete(databaseTemporaryFilePath);
            }
        }

        /// <summary>
        /// Reads the size of DatabaseContext.sdf from a fixed folder under the common application
        /// data folder, not from DataDirectory. Returns 0 when the file is missing or any error
        /// occurs.
        /// </summary>
        public static double GetDatabaseSizeInMB()
        {
            double databaseSize = 0;
            try
            {
                string dbFile = Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "Callazo",
                        "ValvoTec"),
                    "DatabaseContext.sdf");

                FileInfo fi = new FileInfo(dbFile);
                if (fi != null && fi.Exists)
                {
                    // 1048576 is 1024 * 1024, so bytes become mebibytes: 5242880 bytes gives 5.0.
                    databaseSize = fi.Length / 1048576.0;
                    return databaseSize;
                }

                return databaseSize;
            }
            catch (Exception e)
            {
                return databaseSize;
            }
        }

        /// <summary>
        /// Looks up key in a file named fileName.&lt;culture&gt;.csv next to the executable. It
        /// falls back along the culture's parents and finally to fileName.csv. It returns the
        /// second column of the first row whose first column equals key, or null when the file or
        /// the key is missing.
        /// </summary>
        public static object GetLocalizedObjectFromLocalizationFile(string key, string fileName, bool hasHeader, CultureInfo culture)
        {
            string translation = null;
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string filePath = "";

            //Iterate until we have a file to open that matches culture, or it is Invariant culture (default).
            while (culture != CultureInfo.InvariantCulture)
            {
                // For pt-BR this tries fileName.pt-BR.csv, then fileName.pt.csv. The invariant
                // culture ends the loop before it is tried, because the fallback below covers it.
                filePath = Path.Combine(path, fileName + (string.IsNullOrEmpty(culture.Name) ? "" : "." + culture.Name) + ".csv");
                if (File.Exists(filePath))
                {
                    //File with localization found for culture.
                    break;
                }

                //File doesn't exist, move up one level in culture hierarchy.
                culture = culture.Parent;
            }

            //No file found even for the invariant culture, use default name.
            if (!File.Exists(filePath))
            {
                // Also reached when the loop never ran because the culture started as invariant;
                // filePath is then empty and does not exist.
                filePath = Path.Combine(path, fileName + ".csv");

                if (!File.Exists(filePath))
                {
                    //No more fallbacks
                    _logger.Error("A file for the provided culture " + culture.EnglishName + " does not exist at " + filePath + ".");
                    return null;
                }
            }

            using (var sr = new StreamReader(filePath, Encoding.UTF8))
            {
                // hasHeader skips exactly one line, and the check keeps an empty file from being
                // read past its end.
                if (hasHeader && !sr.EndOfStream)
                {
                    //Reads header
                    sr.ReadLine();
                }

                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    // Rows are split on semicolons. Rows with fewer than two fields are ignored
                    // and extra fields are dropped. The key comparison is exact and
                    // case-sensitive, and the first matching row wins.
                    var values = line.Split(";".ToCharArray());
                    if (values.Length >= 2)
                    {
                        if (values[0] != key)
                        {
                            continue;
                        }
                        else
                        {
                            translation = values[1];
                            break;
                        }
                    }
                }
            }
            if (translation == null)
            {
                _logger.Error("The key does not exist in " + filePath + ".");
            }
            return translation;
        }
    }
}
