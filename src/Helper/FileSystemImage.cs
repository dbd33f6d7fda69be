using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// The IMAPI2FS MsftFileSystemImage object through its default interface IFileSystemImage,
    /// whose members are declared here in native vtable order up to the last one the program
    /// uses. Root and BootImageOptions, which the program does not use, are left as plain COM
    /// interfaces.
    /// </summary>
    [ComImport]
    [Guid("2C941FE1-975B-59BE-A960-9A2A262853A5")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [CoClass(typeof(MsftFileSystemImageClass))]
    public interface MsftFileSystemImage
    {
        object Root { [return: MarshalAs(UnmanagedType.Interface)] get; }

        int SessionStartBlock { get; set; }

        /// <summary>
        /// Free 2048-byte blocks of the disc, after ChooseImageDefaultsForMediaType.
        /// </summary>
        int FreeMediaBlocks { get; set; }

        void SetMaxMediaBlocksFromDevice(IDiscRecorder2 discRecorder);

        int UsedBlocks { get; }

        string VolumeName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        string ImportedVolumeName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        object BootImageOptions { [return: MarshalAs(UnmanagedType.Interface)] get; [param: MarshalAs(UnmanagedType.Interface)] set; }

        int FileCount { get; }

        int DirectoryCount { get; }

        string WorkingDirectory { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        int ChangePoint { get; }

        bool StrictFileSystemCompliance { [return: MarshalAs(UnmanagedType.VariantBool)] get; [param: MarshalAs(UnmanagedType.VariantBool)] set; }

        bool UseRestrictedCharacterSet { [return: MarshalAs(UnmanagedType.VariantBool)] get; [param: MarshalAs(UnmanagedType.VariantBool)] set; }

        FsiFileSystems FileSystemsToCreate { get; set; }

        FsiFileSystems FileSystemsSupported { get; }

        int UDFRevision { set; get; }

        object[] UDFRevisionsSupported { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] get; }

        void ChooseImageDefaults(IDiscRecorder2 discRecorder);

        /// <summary>
        /// Sets the file systems and the free space (FreeMediaBlocks) for this kind of disc.
        /// </summary>
        void ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE value);
    }

    /// <summary>
    /// Creates the IMAPI2FS MsftFileSystemImage object (CLSID_MsftFileSystemImage).
    /// </summary>
    [ComImport]
    [Guid("2C941FC5-975B-59BE-A960-9A2A262853A5")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MsftFileSystemImageClass : MsftFileSystemImage
    {
        public virtual extern object Root { get; }
        public virtual extern int SessionStartBlock { get; set; }
        public virtual extern int FreeMediaBlocks { get; set; }
        public virtual extern void SetMaxMediaBlocksFromDevice(IDiscRecorder2 discRecorder);
        public virtual extern int UsedBlocks { get; }
        public virtual extern string VolumeName { get; set; }
        public virtual extern string ImportedVolumeName { get; }
        public virtual extern object BootImageOptions { get; set; }
        public virtual extern int FileCount { get; }
        public virtual extern int DirectoryCount { get; }
        public virtual extern string WorkingDirectory { get; set; }
        public virtual extern int ChangePoint { get; }
        public virtual extern bool StrictFileSystemCompliance { get; set; }
        public virtual extern bool UseRestrictedCharacterSet { get; set; }
        public virtual extern FsiFileSystems FileSystemsToCreate { get; set; }
        public virtual extern FsiFileSystems FileSystemsSupported { get; }
        public virtual extern int UDFRevision { set; get; }
        public virtual extern object[] UDFRevisionsSupported { get; }
        public virtual extern void ChooseImageDefaults(IDiscRecorder2 discRecorder);
        public virtual extern void ChooseImageDefaultsForMediaType(IMAPI_MEDIA_PHYSICAL_TYPE value);
    }
}
