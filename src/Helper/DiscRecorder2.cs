using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// IMAPI2 IDiscRecorder2: one optical recorder. Members are declared in native vtable order,
    /// up to the last one the program uses.
    /// </summary>
    [ComImport]
    [Guid("27354133-7F64-5B0F-8F00-5D77AFBE261E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IDiscRecorder2
    {
        [DispId(256)]
        void EjectMedia();

        [DispId(257)]
        void CloseTray();

        /// <summary>
        /// Takes the recorder for this client; force takes it even from another client.
        /// </summary>
        [DispId(258)]
        void AcquireExclusiveAccess([MarshalAs(UnmanagedType.VariantBool)] bool force, [MarshalAs(UnmanagedType.BStr)] string clientName);

        [DispId(259)]
        void ReleaseExclusiveAccess();

        [DispId(260)]
        void DisableMcn();

        [DispId(261)]
        void EnableMcn();

        /// <summary>
        /// Binds this object to the recorder with the id from IDiscMaster2.
        /// </summary>
        [DispId(262)]
        void InitializeDiscRecorder([MarshalAs(UnmanagedType.BStr)] string recorderUniqueId);

        [DispId(0)]
        string ActiveDiscRecorder { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(513)]
        string VendorId { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(514)]
        string ProductId { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(515)]
        string ProductRevision { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(516)]
        string VolumeName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Drive paths of the recorder, e.g. "E:\".
        /// </summary>
        [DispId(517)]
        string[] VolumePathNames { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] get; }
    }

    /// <summary>
    /// The IMAPI2 MsftDiscRecorder2 object through its default interface.
    /// </summary>
    [ComImport]
    [Guid("27354133-7F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscRecorder2Class))]
    public interface MsftDiscRecorder2 : IDiscRecorder2
    {
    }

    /// <summary>
    /// Creates the IMAPI2 MsftDiscRecorder2 object (CLSID_MsftDiscRecorder2).
    /// </summary>
    [ComImport]
    [Guid("2735412D-7F64-5B0F-8F00-5D77AFBE261E")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MsftDiscRecorder2Class : MsftDiscRecorder2
    {
        public virtual extern void EjectMedia();
        public virtual extern void CloseTray();
        public virtual extern void AcquireExclusiveAccess(bool force, string clientName);
        public virtual extern void ReleaseExclusiveAccess();
        public virtual extern void DisableMcn();
        public virtual extern void EnableMcn();
        public virtual extern void InitializeDiscRecorder(string recorderUniqueId);
        public virtual extern string ActiveDiscRecorder { get; }
        public virtual extern string VendorId { get; }
        public virtual extern string ProductId { get; }
        public virtual extern string ProductRevision { get; }
        public virtual extern string VolumeName { get; }
        public virtual extern string[] VolumePathNames { get; }
    }
}
