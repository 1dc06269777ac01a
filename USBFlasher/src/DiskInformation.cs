using System;
using System.Text;
using System.ComponentModel;
using Common;
using System.Runtime.InteropServices;
using OSServices;
using System.Windows;
using System.IO;
using NetFSTools;

namespace USBFlasher
{
    /// <summary>
    /// One attached disk as a list row: model, size, mount points, system-disk flag, and write
    /// progress.
    /// </summary>
    public class DiskInformation : INotifyPropertyChanged
    {
        #region Disk system function

        [DllImport("kernel32.dll")]
        static extern uint GetSystemDirectory([Out] StringBuilder lpBuffer, uint uSize);

        #endregion

        #region Private variables

        private string __Type = "";
        private SetupAPI.DevInterfaceInfo __DevInfo;
        private string __HDDModel;
        private string __HDDSerial;
        
        private ulong __Size;
        private OSFileSpace __Space;        
        private bool __IsSystemDrive = false;
        private static string SystemDisk;
        private int __Percents;

        #endregion

        /// <summary>
        /// Finds the drive letter of the system directory, as "C:", so disks holding it can be
        /// blocked. Any exception leaves it empty.
        /// </summary>
        static DiskInformation()
        {
            try
            {
                StringBuilder path = new StringBuilder(256);
                if (GetSystemDirectory(path, 256) != 0)
                {
                    string psys = path.ToString();
                    // Requires a character before the separator, so Substring from IndexOf-1 takes
                    // the letter and colon.
                    if (psys.IndexOf(Path.VolumeSeparatorChar) > 0)
                        SystemDisk = psys.Substring(psys.IndexOf(Path.VolumeSeparatorChar)-1, 2).ToUpper();
                }
            }
            catch
            {
                SystemDisk = "";
            }
        }

        public DiskInformation(SetupAPI.DevInterfaceInfo DI)
            : this(DI, "")
        {

        }

        #region Private variables

        private string __Partitions = "";
        private string __FriendlyName = "";
        private Visibility __Visibility = Visibility.Collapsed;

        #endregion

        public DiskInformation(SetupAPI.DevInterfaceInfo DI, string type)
        {
            __Type = type;
            __DevInfo = DI;

            // Opens the device for reading to query model, serial and size.
            __Space = new OSFileSpace(DI.DevicePath, OSFileOpenMode.omFileOpen);
          
            __HDDSerial = __Space.HDDSerial;
            __HDDModel = __Space.HDDModel;

            // Model falls back to the friendly name, then the device path; RefreshUSBList keeps
            // only disks with a non-empty model.
            if (__HDDModel == "")
                __HDDModel = DI.DevInfo.FriendlyName;

            if (__HDDModel == "")
                __HDDModel = DI.DevicePath;            

            __Size = __Space.Size;

            MountPoints mnt = new MountPoints(DevicePath);

            for (uint i = 0; i < mnt.Count; i++)
            {
                string map = mnt.MountPoint(i);

                // A disk with any mount point starting with the system drive letter is marked
                // unselectable.
                if (map.IndexOf(SystemDisk) == 0)
                    __IsSystemDrive = true;

                __Partitions += map;

                // A trailing backslash is dropped from each mount point, so "E:\" shows as "E:".
                if (__Partitions[__Partitions.Length - 1] == '\\')
                    __Partitions = __Partitions.Substring(0, __Partitions.Length - 1);

                // Mount points are joined with ", ", with no separator after the last.
                if (i != mnt.Count - 1)
                    __Partitions += @", ";
            }
         }

        public string Type
        {
            get
            {
                return __Type;
            }
        }

        public bool IsSelectable
        {
            get
            {
                // The checkbox is bound to this, so the system disk cannot be checked for writing.
                return !__IsSystemDrive;
            }
        }

    	/// <summary>
        /// Name of hard disk model
        /// </summary>
        public string HDDModel
        {
            get
            {
                return __HDDModel;
            }
        }

        /// <summary>
        /// Hard disk serial
        /// </summary>
        public string HDDSerial
        {
            get
            {
                return __HDDSerial;
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; the view's two-way binding writes it.
        /// </summary>
        public bool IsChecked
        {
            get;
            set;
        }

        /// <summary>
        /// Device path
        /// </summary>
        public string DevicePath
        {
            get
            {
                return __DevInfo.DevicePath;
            }
        }

        /// <summary>
        /// Size of device
        /// </summary>
        public ulong Size
        {
            get
            {
                return __Size;
            }
        }

        public string HRSize
        {
            get
            {
                // Raw byte count as text.
                return __Size.ToString();
            }
        }

        /// <summary>
        /// File space for a device
        /// </summary>
        public OSFileSpace Space
        {
            get
            {
                return __Space;
            }
        }

        public string Partitions
        {
            get
            {
                return __Partitions;
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void DoPropertyChanged(string propName)
        {
            if (PropertyChanged!=null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion

        /// <summary>
        /// Set from the ImageThread job and raises PropertyChanged for the progress bar binding.
        /// </summary>
        public int Percents
        {
            get
            {
                return __Percents;
            }
            set
            {
                __Percents = value;
                DoPropertyChanged("Percents");
            }
        }

        /// <summary>
        /// Starts collapsed; ImageThread sets it visible when writing begins.
        /// </summary>
        public Visibility ProgressVisibility
        {
            get
            {
                return __Visibility;
            }
            set
            {
                __Visibility = value;
                DoPropertyChanged("ProgressVisibility");
            }
        }
    }
}
