using System;

namespace WindowsPartitionManager.Helper.DiskDrive
{
    /// <summary>
    /// CreateFile dwDesiredAccess. The callers build it from GENERIC_READ (0x80000000) and
    /// GENERIC_WRITE (0x40000000) by cast.
    /// </summary>
    [Flags]
    public enum EFileAccess : uint
    {
    }

    /// <summary>
    /// CreateFile dwShareMode.
    /// </summary>
    [Flags]
    public enum EFileShare : uint
    {
        Read = 0x00000001,
        Write = 0x00000002,
    }

    /// <summary>
    /// CreateFile dwCreationDisposition.
    /// </summary>
    public enum ECreationDisposition : uint
    {
        OpenExisting = 3,
    }

    /// <summary>
    /// CreateFile dwFlagsAndAttributes.
    /// </summary>
    [Flags]
    public enum EFileAttributes : uint
    {
        Normal = 0x00000080,
    }
}
