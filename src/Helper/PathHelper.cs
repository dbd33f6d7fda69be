using System.IO;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Path parts, as System.IO.Path gives them, except that a root is its own parent.
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// The parent folder; a root such as "C:\" gives itself.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path) ?? path;
        }

        /// <summary>
        /// The extension with its dot, e.g. ".zip".
        /// </summary>
        public static string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        /// <summary>
        /// The root, e.g. "C:\"; null for a null path.
        /// </summary>
        public static string GetPathRoot(string path)
        {
            return Path.GetPathRoot(path);
        }

        /// <summary>
        /// The file name with its extension.
        /// </summary>
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }
    }
}
