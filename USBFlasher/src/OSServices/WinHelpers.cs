using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;

namespace OSServices
{
    public static class WinHelpers
    {
        /// <summary>
        /// Handles of the volumes locked so far, by drive; held open for the rest of the run so the
        /// volumes stay dismounted while an image is written.
        /// </summary>
        private static readonly Dictionary<string, SafeFileHandle> __LockedVolumes = new Dictionary<string, SafeFileHandle>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Locks and dismounts each drive of a list such as "E:, F:"; false at the first that
        /// fails, true otherwise, also for "". A drive locked earlier in this run stays locked.
        /// </summary>
        public static bool LockAndDismountVolume(string volumes)
        {
            foreach (string part in volumes.Split(','))
            {
                string drive = part.Trim();
                if (drive == "" || __LockedVolumes.ContainsKey(drive))
                    continue;

                SafeFileHandle volume = Kernel32.OpenExisting(@"\\.\" + drive, Kernel32.GENERIC_READ | Kernel32.GENERIC_WRITE);
                if (volume.IsInvalid
                    || !Kernel32.Control(volume, Kernel32.FSCTL_LOCK_VOLUME, null, null)
                    || !Kernel32.Control(volume, Kernel32.FSCTL_DISMOUNT_VOLUME, null, null))
                {
                    volume.Dispose();
                    return false;
                }

                __LockedVolumes.Add(drive, volume);
            }

            return true;
        }
    }
}
