using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// The IMAPI2 MsftDiscFormat2Data object (writes data discs) through its default interface.
    /// </summary>
    [ComImport]
    [Guid("27354153-9F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscFormat2DataClass))]
    public interface MsftDiscFormat2Data : IDiscFormat2Data
    {
    }

    /// <summary>
    /// Creates the IMAPI2 MsftDiscFormat2Data object (CLSID_MsftDiscFormat2Data). The members
    /// only restate IDiscFormat2Data; calls go through the interface.
    /// </summary>
    [ComImport]
    [Guid("2735412A-7F64-5B0F-8F00-5D77AFBE261E")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MsftDiscFormat2DataClass : MsftDiscFormat2Data
    {
        public virtual extern bool IsRecorderSupported(IDiscRecorder2 Recorder);
        public virtual extern bool IsCurrentMediaSupported(IDiscRecorder2 Recorder);
        public virtual extern bool MediaPhysicallyBlank { get; }
        public virtual extern bool MediaHeuristicallyBlank { get; }
        public virtual extern object[] SupportedMediaTypes { get; }
        public virtual extern IDiscRecorder2 Recorder { get; set; }
        public virtual extern bool BufferUnderrunFreeDisabled { get; set; }
        public virtual extern bool PostgapAlreadyInImage { get; set; }
        public virtual extern IMAPI_FORMAT2_DATA_MEDIA_STATE CurrentMediaStatus { get; }
        public virtual extern IMAPI_MEDIA_WRITE_PROTECT_STATE WriteProtectStatus { get; }
        public virtual extern int TotalSectorsOnMedia { get; }
        public virtual extern int FreeSectorsOnMedia { get; }
        public virtual extern int NextWritableAddress { get; }
        public virtual extern int StartAddressOfPreviousSession { get; }
        public virtual extern int LastWrittenAddressOfPreviousSession { get; }
        public virtual extern bool ForceMediaToBeClosed { get; set; }
        public virtual extern bool DisableConsumerDvdCompatibilityMode { get; set; }
        public virtual extern IMAPI_MEDIA_PHYSICAL_TYPE CurrentPhysicalMediaType { get; }
        public virtual extern string ClientName { get; set; }
        public virtual extern int RequestedWriteSpeed { get; }
        public virtual extern bool RequestedRotationTypeIsPureCAV { get; }
        public virtual extern int CurrentWriteSpeed { get; }
        public virtual extern bool CurrentRotationTypeIsPureCAV { get; }
        public virtual extern object[] SupportedWriteSpeeds { get; }
        public virtual extern System.Array SupportedWriteSpeedDescriptors { get; }
        public virtual extern bool ForceOverwrite { get; set; }
        public virtual extern System.Array MultisessionInterfaces { get; }
        public virtual extern void Write(IStream data);
        public virtual extern void CancelWrite();
        public virtual extern void SetWriteSpeed(int RequestedSectorsPerSecond, bool RotationTypeIsPureCAV);
    }
}
