/*
 * Binds the C library statfs call and mirrors its result struct, so a caller passes a path and
 * reads block counts, flags and mount names from the filled buffer.
 */
using System.Runtime.InteropServices;

namespace obveLin.Services;

public static class StatFs
{
    public unsafe struct FsIdT
    {
        public fixed int __val[2];
    }

    /// <summary>
    /// Field order and sizes must match the native struct, since every later field is read at its
    /// offset.
    /// </summary>
    public unsafe struct StatFsT
    {
        public uint    f_bsize;
        public int     f_iosize;
        public ulong   f_blocks;
        public ulong   f_bfree;
        public ulong   f_bavail;
        public ulong   f_files;
        public ulong   f_ffree;
        public FsIdT   f_fsid;
        public uint    f_owner;
        public uint    f_type;
        public uint    f_flags;
        public uint    f_fssubtype;
        public fixed sbyte f_fstypename[16];
        public fixed sbyte f_mntonname[1024];
        public fixed sbyte f_mntfromname[1024];
        public fixed uint  f_reserved[8];
    }

    /// <summary>
    /// Returns 0 on success and -1 on failure; only read the buffer after a 0.
    /// </summary>
    [DllImport("/usr/lib/libc.dylib", CharSet=CharSet.Ansi,
              EntryPoint="statfs")]
    public static extern int
    statfs(string path, out StatFsT statfsBuffer);
}
