/*
 * Declares managed COM bindings for the Windows IMAPI2 disc-burning library. It holds two enums,
 * one for file system flags and one for item kinds, an IUnknown-only interface that sets burn
 * verification, and IDiscFormat2Data, which checks recorders, queries media state and writes a
 * data stream. Because both interfaces are ComImport, the runtime maps each member to a native
 * vtable slot by its position in the declaration. Members must therefore keep their present order,
 * and the Guid attributes must match the native interface IDs.
 */
namespace WindowsPartitionManager.Helper
{
    using System;



    using System.Runtime.InteropServices;

    using System.Runtime.InteropServices.ComTypes;



    /// <summary>
    /// Non-zero values are single bits (1, 2, 4), so several file systems combine with bitwise OR;
    /// for example, ISO9660 plus Joliet gives 1 | 2 = 3. The enum has no Flags attribute, so
    /// ToString on such a combination prints the number rather than the member names.
    /// </summary>
    public enum FsiFileSystems

    {

        FsiFileSystemNone = 0,

        FsiFileSystemISO9660 = 1,

        FsiFileSystemJoliet = 2,

        FsiFileSystemUDF = 4,

        /// <summary>
        /// This value shares no bit with the three named file systems, so a bitwise AND test for
        /// any of them never matches it by accident.
        /// </summary>
        FsiFileSystemUnknown = 1073741824,

    }

    public enum FsiItemType

    {

        /// <summary>
        /// Zero is the default value of the enum, so an uninitialized FsiItemType reads as not
        /// found.
        /// </summary>
        FsiItemNotFound = 0,

        FsiItemDirectory = 1,

        FsiItemFile = 2,

    }

    /// <summary>
    /// The Guid is the interface ID the runtime asks a COM object for when casting to this
    /// interface; a wrong value makes the cast fail at run time.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]

    [System.Security.SuppressUnmanagedCodeSecurity()]

    [System.Runtime.InteropServices.Guid("D2FFD834-958B-426D-8470-2A13879C6A91")]

    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]

    public interface IBurnVerification

    {

        /// <summary>
        /// Since the interface is IUnknown-only, calls go through the vtable and this DispId plays
        /// no part in dispatching them. The getter and setter take the first two slots after the
        /// three IUnknown methods.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1024)]

        IMAPI_BURN_VERIFICATION_LEVEL BurnVerificationLevel { get; set; }

    }

    /// <summary>
    /// With no InterfaceType attribute the interface is treated as dual, so early-bound calls use
    /// vtable slots after IDispatch, in the order written here. Inserting or reordering members
    /// would make calls reach the wrong native method.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]

    [System.Security.SuppressUnmanagedCodeSecurity()]

    [System.Runtime.InteropServices.Guid("27354153-9F64-5B0F-8F00-5D77AFBE261E")]

    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible 

                    | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]

    public interface IDiscFormat2Data

    {

        /// <summary>
        /// VariantBool marshaling reads the native 16-bit VARIANT_BOOL, where true is -1, as a
        /// managed bool. The default 4-byte BOOL marshaling would misread it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2048)]

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]

        bool IsRecorderSupported(

                        IDiscRecorder2 Recorder);

        [System.Runtime.InteropServices.DispId(2049)]

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)]

        bool IsCurrentMediaSupported(

                        IDiscRecorder2 Recorder);

        [System.Runtime.InteropServices.DispId(1792)]

        bool MediaPhysicallyBlank { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; }

        [System.Runtime.InteropServices.DispId(1793)]

        bool MediaHeuristicallyBlank { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; }

        /// <summary>
        /// The SAFEARRAY of VARIANTs arrives as object[], so each element is boxed and callers cast
        /// it to the type they expect.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1794)]

        object[] SupportedMediaTypes { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_VARIANT)] get; }

        /// <summary>
        /// The recorder crosses the boundary as a COM interface pointer for both get and set.
        /// </summary>
        [System.Runtime.InteropServices.DispId(256)]

        IDiscRecorder2 Recorder { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; set; }

        [System.Runtime.InteropServices.DispId(257)]

        bool BufferUnderrunFreeDisabled { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; set; }

        [System.Runtime.InteropServices.DispId(260)]

        bool PostgapAlreadyInImage { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; set; }

        [System.Runtime.InteropServices.DispId(262)]

        IMAPI_FORMAT2_DATA_MEDIA_STATE CurrentMediaStatus { get; }

        [System.Runtime.InteropServices.DispId(263)]

        IMAPI_MEDIA_WRITE_PROTECT_STATE WriteProtectStatus { get; }

        [System.Runtime.InteropServices.DispId(264)]

        int TotalSectorsOnMedia { get; }

        [System.Runtime.InteropServices.DispId(265)]

        int FreeSectorsOnMedia { get; }

        [System.Runtime.InteropServices.DispId(266)]

        int NextWritableAddress { get; }

        [System.Runtime.InteropServices.DispId(267)]

        int StartAddressOfPreviousSession { get; }

        [System.Runtime.InteropServices.DispId(268)]

        int LastWrittenAddressOfPreviousSession { get; }

        [System.Runtime.InteropServices.DispId(269)]

        bool ForceMediaToBeClosed { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; set; }

        [System.Runtime.InteropServices.DispId(270)]

        bool DisableConsumerDvdCompatibilityMode { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; set; }

        [System.Runtime.InteropServices.DispId(271)]

        IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType { get; }

        [System.Runtime.InteropServices.DispId(272)]

        string ClientName { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; set; }

        [System.Runtime.InteropServices.DispId(273)]

        int RequestedWriteSpeed { get; }

        [System.Runtime.InteropServices.DispId(274)]

        bool RequestedRotationTypeIsPureCAV { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; }

        [System.Runtime.InteropServices.DispId(275)]

        int CurrentWriteSpeed { get; }

        [System.Runtime.InteropServices.DispId(276)]

        bool CurrentRotationTypeIsPureCAV { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; }

        [System.Runtime.InteropServices.DispId(277)]

        object[] SupportedWriteSpeeds { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_VARIANT)] get; }

        [System.Runtime.InteropServices.DispId(278)]

        System.Array SupportedWriteSpeedDescriptors { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_VARIANT)] get; }

        [System.Runtime.InteropServices.DispId(279)]

        bool ForceOverwrite { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] get; set; }

        [System.Runtime.InteropServices.DispId(280)]

        System.Array MultisessionInterfaces { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_VARIANT)] get; }

        /// <summary>
        /// The image is handed over as a COM IStream, so a managed Stream must first be wrapped in
        /// an IStream implementation before it can be passed here.
        /// </summary>
        [System.Runtime.InteropServices.DispId(512)]

        void Write([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IStream data);

        [System.Runtime.InteropServices.DispId(513)]

        void CancelWrite();

        /// <summary>
        /// The bool argument is marshaled as VARIANT_BOOL, like the return values above, and both
        /// arguments are marked In, so they are passed only toward the native side.
        /// </summary>
        [System.Runtime.InteropServices.DispId(514)]

        void SetWriteSpeed(int RequestedSectorsPerSecond, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool RotationTypeIsPureCAV);

    }

}
