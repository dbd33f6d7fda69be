using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NLog;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Drive letters and volume labels.
    /// </summary>
    public static class DriveHelper
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Characters a FAT volume label may not hold.
        /// </summary>
        public static readonly char[] InvalidDirveChars = { '*', '?', '/', '\\', '|', '.', ',', ';', ':', '+', '=', '[', ']', '<', '>', '"' };

        /// <summary>
        /// Letters C: to Z: that no drive uses yet, in order, e.g. "E:", "G:".
        /// </summary>
        public static List<string> GetUnallocatedLetters()
        {
            var usedLetters = DriveInfo.GetDrives().Select(d => d.Name.TrimEnd('\\').ToUpperInvariant()).ToList();
            return Enumerable.Range('C', 24).Select(c => $"{(char)c}:").Where(letter => !usedLetters.Contains(letter)).ToList();
        }

        /// <summary>
        /// The first free letter that is not in excludeLetters (letters already planned for other
        /// partitions); null when none is left.
        /// </summary>
        public static string GetUnallocatedLetterOrderBy(List<string> excludeLetters)
        {
            return GetUnallocatedLetters().FirstOrDefault(letter => excludeLetters == null || !excludeLetters.Contains(letter));
        }

        /// <summary>
        /// Unlocks the encrypted volume ("D:") with manage-bde: a 48-digit recovery key
        /// (eight groups of six digits) is given as -RecoveryPassword, anything else is typed
        /// in as the -Password. True when manage-bde reports success (exit code 0).
        /// </summary>
        public static bool BitlockerUnlock(string mountPoint, string password)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "manage-bde.exe",
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            startInfo.ArgumentList.Add("-unlock");
            startInfo.ArgumentList.Add(mountPoint.TrimEnd('\\'));
            bool isRecoveryKey = Regex.IsMatch(password, @"^\d{6}(-\d{6}){7}$");
            startInfo.ArgumentList.Add(isRecoveryKey ? "-RecoveryPassword" : "-Password");
            if (isRecoveryKey)
            {
                startInfo.ArgumentList.Add(password);
            }
            using (Process process = Process.Start(startInfo))
            {
                if (!isRecoveryKey)
                {
                    process.StandardInput.WriteLine(password);
                }
                process.StandardInput.Close();
                _logger.Info(process.StandardOutput.ReadToEnd());
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }
}
