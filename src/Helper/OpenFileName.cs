using System;
using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Win32 OPENFILENAME for GetOpenFileName. A class, so it goes to the call by reference.
    /// structSize must be set to Marshal.SizeOf of the instance.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class OpenFileName
    {
        public int structSize;
        public IntPtr dlgOwner;
        public IntPtr instance;
        /// <summary>
        /// Pairs of description and pattern, each ended by \0, e.g. "BK Files (*.bk)\0*.bk\0".
        /// </summary>
        public string filter;
        public string customFilter;
        public int maxCustFilter;
        public int filterIndex;
        /// <summary>
        /// Buffer that receives the chosen path(s); maxFile is its length in characters.
        /// </summary>
        public IntPtr file;
        public int maxFile;
        public string fileTitle;
        public int maxFileTitle;
        public string initialDir;
        public string title;
        public int flags;
        public short fileOffset;
        public short fileExtension;
        public string defExt;
        public IntPtr custData;
        public IntPtr hook;
        public string templateName;
        public IntPtr reservedPtr;
        public int reservedInt;
        public int flagsEx;
    }
}
