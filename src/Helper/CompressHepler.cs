/*
 * Extracts and builds archives with SharpCompress, builds password-protected zips through an
 * external 7z.exe, and copies directory trees. Each method reports success as a bool. Exceptions
 * are logged through NLog, except in the password Compress, which drops them silently.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using SharpCompress.Readers;
using SharpCompress.Writers;
using TSCommon;

namespace WindowsPartitionManager.Helper
{
    public static class CompressHepler
    {
        public static bool DeCompress(string sourceFile, string outDir)
        {
            // A missing source file returns false without logging anything.
            if (!File.Exists(sourceFile))
                return false;
            try
            {
                using (Stream stream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    SharpCompress.Readers.ReaderOptions rOpts = new SharpCompress.Readers.ReaderOptions();
                    // Entry names are read as UTF-8, and the reader factory detects the archive
                    // format from the stream.
                    rOpts.ArchiveEncoding.Default = Encoding.UTF8;
                    using (var reader = SharpCompress.Readers.ReaderFactory.Open(stream, rOpts))
                    {
                        // ExtractFullPath keeps the folder structure of the entries, and Overwrite
                        // replaces existing files in outDir.
                        reader.WriteAllToDirectory(outDir, new SharpCompress.Common.ExtractionOptions()
                        {
                            ExtractFullPath = true,
                            Overwrite = true
                        });
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e);
            }
            return false;
        }
        public static bool Compress(string sourceDir, string outFile, SharpCompress.Common.CompressionType compressType, SharpCompress.Common.ArchiveType archiveType, System.Linq.Expressions.Expression<Func<string, bool>> fileSearchFunc = null)
        {
            try
            {
                // For a bare file name the directory is empty, and creating it throws, which ends
                // in false.
                var dir = Path.GetDirectoryName(outFile);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                using (Stream stream = new FileStream(outFile, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    var wOpts = new SharpCompress.Writers.WriterOptions(compressType);
                    // The writer leaves the stream open, so the FileStream's own using block is
                    // what closes the file; FileMode.Create truncates any existing archive.
                    wOpts.LeaveStreamOpen = true;
                    wOpts.ArchiveEncoding.Default = Encoding.UTF8;
                    using (var writer = SharpCompress.Writers.WriterFactory.Open(stream, archiveType, wOpts))
                    {
                        // Every file under sourceDir, recursively, is written. The optional
                        // expression is compiled into a filter, and a null expression means no
                        // filter.
                        writer.WriteAll(sourceDir, "*", fileSearchFunc?.Compile(), SearchOption.AllDirectories);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e);
            }
            return false;
        }
        public static bool Compress(string sourceDir, string outFile, string password = "YOUR_ARCHIVE_PASSWORD")
        {
            try
            {
                var dir = Path.GetDirectoryName(outFile);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // 7z.exe is looked up in a 7z folder beside the entry assembly.
                var searchRar = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"7z\7z.exe");
                // Builds a zip add command for everything under sourceDir, where -p sets the
                // password and -y answers yes to every prompt; the first output is discarded.
                CmdHelper.Run($"\"\"{ searchRar }\" a -tzip \"{ outFile }\" \"{ sourceDir }\\*\" -p{password} -y\"", out string _, out string err);

                // Success is judged only by an empty error output.
                return string.IsNullOrWhiteSpace(err);
            }
            catch
            {

            }

            return false;
        }

        public static bool CopyDir(string sourceDir, string destDir)
        {
            try
            {
                // Only files are listed, so empty folders are not recreated, and a source with no
                // files returns false.
                var files = Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories);
                if (files == null || files.Length == 0)
                {
                    return false;
                }

                // Files are grouped by folder so that each destination folder is created once.
                // Paths map by replacing sourceDir with destDir, so C:\a\b\x.txt copied from C:\a
                // to D:\c lands at D:\c\b\x.txt.
                var groups = files.GroupBy(p => Path.GetDirectoryName(p));
                foreach (var g in groups)
                {
                    var dir = g.Key.Replace(sourceDir, destDir);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    foreach (var p in g)
                    {
                        try
                        {
                            // Existing files are overwritten, and a failing file is skipped
                            // silently, so true does not mean every file was copied.
                            File.Copy(p, p.Replace(sourceDir, destDir), true);
                        }
                        catch
                        {

                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e);
            }

            return false;
        }

        public static bool CopyDir(string sourceDir, string destDir, DateTime lastWriteTime)
        {
            try
            {
                // Only files last written at or after lastWriteTime are copied; if none qualify,
                // the result is false.
                var files = Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories)?.Where(p => new FileInfo(p).LastWriteTime >= lastWriteTime).ToList();
                if (files == null || files.Count == 0)
                {
                    return false;
                }

                var groups = files.GroupBy(p => Path.GetDirectoryName(p));
                foreach (var g in groups)
                {
                    var dir = g.Key.Replace(sourceDir, destDir);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    foreach (var p in g)
                    {
                        try
                        {
                            File.Copy(p, p.Replace(sourceDir, destDir), true);
                        }
                        catch
                        {

                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(e);
            }

            return false;
        }
    }
}
