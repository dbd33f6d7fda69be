using System.Runtime.InteropServices;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// IMAPI2 IDiscFormat2Erase: blanks a rewritable disc. Members are declared in native vtable
    /// order (the IDiscFormat2 ones first); a read/write property is put before get.
    /// </summary>
    [ComImport]
    [Guid("27354156-8F64-5B0F-8F00-5D77AFBE261E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IDiscFormat2Erase
    {
        [DispId(2048)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsRecorderSupported(IDiscRecorder2 Recorder);

        [DispId(2049)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsCurrentMediaSupported(IDiscRecorder2 Recorder);

        [DispId(1792)]
        bool MediaPhysicallyBlank { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(1793)]
        bool MediaHeuristicallyBlank { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(1794)]
        object[] SupportedMediaTypes { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] get; }

        [DispId(256)]
        IDiscRecorder2 Recorder { [param: MarshalAs(UnmanagedType.Interface)] set; [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// false for a quick erase.
        /// </summary>
        [DispId(257)]
        bool FullErase { [param: MarshalAs(UnmanagedType.VariantBool)] set; [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(258)]
        IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType { get; }

        /// <summary>
        /// Name the recorder shows as its owner while erasing.
        /// </summary>
        [DispId(259)]
        string ClientName { [param: MarshalAs(UnmanagedType.BStr)] set; [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Erases the disc; returns when done and raises DDiscFormat2EraseEvents.Update meanwhile.
        /// </summary>
        [DispId(513)]
        void EraseMedia();
    }

    /// <summary>
    /// Creates the IMAPI2 MsftDiscFormat2Erase object (CLSID_MsftDiscFormat2Erase).
    /// </summary>
    [ComImport]
    [Guid("2735412B-7F64-5B0F-8F00-5D77AFBE261E")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MsftDiscFormat2EraseClass : IDiscFormat2Erase
    {
        public virtual extern bool IsRecorderSupported(IDiscRecorder2 Recorder);
        public virtual extern bool IsCurrentMediaSupported(IDiscRecorder2 Recorder);
        public virtual extern bool MediaPhysicallyBlank { get; }
        public virtual extern bool MediaHeuristicallyBlank { get; }
        public virtual extern object[] SupportedMediaTypes { get; }
        public virtual extern IDiscRecorder2 Recorder { set; get; }
        public virtual extern bool FullErase { set; get; }
        public virtual extern IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType { get; }
        public virtual extern string ClientName { set; get; }
        public virtual extern void EraseMedia();
    }

    /// <summary>
    /// IMAPI2 DDiscFormat2EraseEvents: progress of an erase, called on the sink
    /// (DiscFormat2Erase_SinkHelper).
    /// </summary>
    [ComImport]
    [Guid("2735413A-7F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
    public interface DDiscFormat2EraseEvents
    {
        [DispId(512)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, int elapsedSeconds, int estimatedTotalSeconds);
    }

    /// <summary>
    /// Handler of the erase progress: the erasing object, seconds elapsed and seconds expected
    /// in all.
    /// </summary>
    [ComVisible(false)]
    public delegate void DiscFormat2Erase_EventsHandler([In, MarshalAs(UnmanagedType.IDispatch)] object sender, int elapsedSeconds, int estimatedTotalSeconds);
}
