using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// IMAPI2 IDiscMaster2: the optical recorders of the system, by unique id. Members are
    /// declared in native vtable order, up to the last one the program uses.
    /// </summary>
    [ComImport]
    [Guid("27354130-7F64-5B0F-8F00-5D77AFBE261E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IDiscMaster2
    {
        [DispId(-4)]
        IEnumVARIANT NewEnum { [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Unique id of the recorder at this index, for IDiscRecorder2.InitializeDiscRecorder.
        /// </summary>
        [DispId(0)]
        string this[int index] { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(1)]
        int Count { get; }
    }

    /// <summary>
    /// The IMAPI2 MsftDiscMaster2 object through its default interface.
    /// </summary>
    [ComImport]
    [Guid("27354130-7F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscMaster2Class))]
    public interface MsftDiscMaster2 : IDiscMaster2
    {
    }

    /// <summary>
    /// Creates the IMAPI2 MsftDiscMaster2 object (CLSID_MsftDiscMaster2).
    /// </summary>
    [ComImport]
    [Guid("2735412E-7F64-5B0F-8F00-5D77AFBE261E")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MsftDiscMaster2Class : MsftDiscMaster2
    {
        public virtual extern IEnumVARIANT NewEnum { get; }
        public virtual extern string this[int index] { get; }
        public virtual extern int Count { get; }
    }
}
