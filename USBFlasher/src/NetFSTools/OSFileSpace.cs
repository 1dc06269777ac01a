using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using OSServices;

namespace NetFSTools
{
    /// <summary>
    /// A file or a disk opened through CreateFile, read and written in whole 512-byte sectors.
    /// </summary>
    public class OSFileSpace : IDisposable
    {
        public const uint SECTOR_SIZE = 512;

        private SafeFileHandle __Handle;
        private ulong __Size;
        private string __HDDModel = "";
        private string __HDDSerial = "";

        public OSFileSpace(string path, OSFileOpenMode mode)
        {
            uint access = Kernel32.GENERIC_READ;
            if (mode == OSFileOpenMode.omDeviceWrite)
                access |= Kernel32.GENERIC_WRITE;

            __Handle = Kernel32.OpenExisting(path, access);
            if (__Handle.IsInvalid)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            // A disk answers IOCTL_DISK_GET_LENGTH_INFO; a plain file has a file length instead.
            byte[] length = new byte[8];
            long fileSize;
            if (Kernel32.Control(__Handle, Kernel32.IOCTL_DISK_GET_LENGTH_INFO, null, length))
                __Size = BitConverter.ToUInt64(length, 0);
            else if (Kernel32.GetFileSizeEx(__Handle, out fileSize))
                __Size = (ulong)fileSize;
            else
                throw new Win32Exception(Marshal.GetLastWin32Error());

            ReadDeviceDescriptor();
        }

        /// <summary>
        /// Reads vendor, product and serial from the STORAGE_DEVICE_DESCRIPTOR; they stay "" when
        /// the query fails, as for a plain file.
        /// </summary>
        private void ReadDeviceDescriptor()
        {
            // STORAGE_PROPERTY_QUERY: StorageDeviceProperty (0), PropertyStandardQuery (0).
            byte[] query = new byte[12];
            byte[] descriptor = new byte[1024];
            if (!Kernel32.Control(__Handle, Kernel32.IOCTL_STORAGE_QUERY_PROPERTY, query, descriptor))
                return;

            string vendor = DescriptorString(descriptor, 12);
            string product = DescriptorString(descriptor, 16);
            __HDDModel = (vendor + " " + product).Trim();
            __HDDSerial = DescriptorString(descriptor, 24);
        }

        /// <summary>
        /// The zero-terminated ASCII string whose offset stands at fieldOffset, trimmed; "" where
        /// the offset is 0 or outside the buffer.
        /// </summary>
        private static string DescriptorString(byte[] descriptor, int fieldOffset)
        {
            uint start = BitConverter.ToUInt32(descriptor, fieldOffset);
            if (start == 0 || start >= descriptor.Length)
                return "";

            int end = Array.IndexOf(descriptor, (byte)0, (int)start);
            if (end < 0)
                end = descriptor.Length;

            return Encoding.ASCII.GetString(descriptor, (int)start, end - (int)start).Trim();
        }

        public ulong Size
        {
            get
            {
                return __Size;
            }
        }

        public string HDDModel
        {
            get
            {
                return __HDDModel;
            }
        }

        public string HDDSerial
        {
            get
            {
                return __HDDSerial;
            }
        }

        public void ReadClusters(ulong firstSector, uint count, Segment buffer)
        {
            Transfer(firstSector, count, buffer, false);
        }

        public void WriteClusters(ulong firstSector, uint count, Segment buffer)
        {
            Transfer(firstSector, count, buffer, true);
        }

        /// <summary>
        /// Moves to firstSector and reads or writes count sectors through the start of the buffer.
        /// </summary>
        private void Transfer(ulong firstSector, uint count, Segment buffer, bool write)
        {
            if (count == 0)
                return;

            ulong bytes = (ulong)count * SECTOR_SIZE;
            if (bytes > buffer.Size)
                throw new ArgumentOutOfRangeException("count", "The buffer holds fewer than " + count + " sectors.");

            long position;
            if (!Kernel32.SetFilePointerEx(__Handle, (long)(firstSector * SECTOR_SIZE), out position, Kernel32.FILE_BEGIN))
                throw new Win32Exception(Marshal.GetLastWin32Error());

            uint done;
            bool ok = write
                ? Kernel32.WriteFile(__Handle, buffer.Data, (uint)bytes, out done, IntPtr.Zero)
                : Kernel32.ReadFile(__Handle, buffer.Data, (uint)bytes, out done, IntPtr.Zero);
            if (!ok)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            if (done != bytes)
                throw new IOException((write ? "Wrote " : "Read ") + done + " of " + bytes + " bytes at sector " + firstSector + ".");
        }

        public void Dispose()
        {
            __Handle.Dispose();
        }
    }
}
