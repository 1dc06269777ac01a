using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace OSServices
{
    /// <summary>
    /// Drive roots ("E:\") of the volumes that lie on one disk.
    /// </summary>
    public class MountPoints
    {
        private List<string> __MountPoints = new List<string>();

        public MountPoints(string devicePath)
        {
            byte[] disk = GetDeviceNumber(devicePath);
            if (disk == null)
                throw new IOException("The device number of " + devicePath + " can't be read.");

            foreach (string root in Environment.GetLogicalDrives())
            {
                // A drive that doesn't answer (no medium, network, spanned volume) is skipped.
                byte[] volume = GetDeviceNumber(@"\\.\" + root.TrimEnd('\\'));
                if (volume != null && SameDisk(disk, volume))
                    __MountPoints.Add(root);
            }
        }

        /// <summary>
        /// STORAGE_DEVICE_NUMBER of the disk or volume at path, or null where it can't be read.
        /// </summary>
        private static byte[] GetDeviceNumber(string path)
        {
            using (SafeFileHandle device = Kernel32.OpenExisting(path, 0))
            {
                byte[] number = new byte[12];
                if (device.IsInvalid || !Kernel32.Control(device, Kernel32.IOCTL_STORAGE_GET_DEVICE_NUMBER, null, number))
                    return null;
                return number;
            }
        }

        /// <summary>
        /// Compares DeviceType and DeviceNumber, leaving PartitionNumber aside.
        /// </summary>
        private static bool SameDisk(byte[] disk, byte[] volume)
        {
            return BitConverter.ToUInt32(disk, 0) == BitConverter.ToUInt32(volume, 0)
                && BitConverter.ToUInt32(disk, 4) == BitConverter.ToUInt32(volume, 4);
        }

        public uint Count
        {
            get
            {
                return (uint)__MountPoints.Count;
            }
        }

        public string MountPoint(uint index)
        {
            return __MountPoints[(int)index];
        }
    }
}
