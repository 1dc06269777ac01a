using System;
using Common;
using NetFSTools;
using System.Windows;

namespace USBFlasher
{
    /// <summary>
    /// Marked stoppable so Stop() can be requested; JobProc polls IsStopping once per block.
    /// </summary>
    [ManageableJobStopable]
    class ImageThread : ManagableThreadJob
    {
        private DiskInformation __DiskInfo;
        private OSFileSpace __Source;
        private OSFileSpace __Target;
        /// <summary>
        /// Block size is a multiple of 512, so every full block maps to whole 512-byte sectors.
        /// </summary>
        private Segment __Block = new Segment(65536);

        public ImageThread(DiskInformation di, string imageFile)
        {
            __DiskInfo = di;

            __Source = new OSFileSpace(imageFile, OSFileOpenMode.omFileOpen);
            try
            {
                __Target = new OSFileSpace(di.DevicePath, OSFileOpenMode.omDeviceWrite);
            }
            catch
            {
                __Source.Dispose();
                throw;
            }
        }

        protected override void JobProc(object Context)
        {
            try
            {
                __DiskInfo.ProgressVisibility = System.Windows.Visibility.Visible;

                // Writes only whole 64 KiB blocks here; the tail shorter than one block is written
                // below. A 10 MiB image gives 160 blocks.
                for (ulong b = 0; b < __Source.Size / __Block.Size; b++)
                {
                    __Source.ReadClusters((b * __Block.Size) / OSFileSpace.SECTOR_SIZE, __Block.Size / OSFileSpace.SECTOR_SIZE, __Block);
                    __Target.WriteClusters((b * __Block.Size) / OSFileSpace.SECTOR_SIZE, __Block.Size / OSFileSpace.SECTOR_SIZE, __Block);

                    // Checked after each block is written, so a stop leaves at most the block just
                    // written and returns before the tail.
                    if (IsStopping)
                        return;

                    // Progress is pushed every 10th block to limit property-change traffic; 100 is
                    // set only after the tail.
                    if (b % 10 == 0)
                    {
                        __DiskInfo.Percents = (int)(b * 100 / (__Source.Size / __Block.Size));
                    }
                }

                // Tail is written in whole 512-byte sectors; any bytes beyond the last full sector
                // of the image are not written.
                if (__Source.Size % __Block.Size != 0)
                {
                    __Source.ReadClusters((((__Source.Size / __Block.Size) * __Block.Size) / OSFileSpace.SECTOR_SIZE), (uint)((__Source.Size % __Block.Size) / OSFileSpace.SECTOR_SIZE), __Block);
                    __Target.WriteClusters((((__Source.Size / __Block.Size) * __Block.Size) / OSFileSpace.SECTOR_SIZE), (uint)((__Source.Size % __Block.Size) / OSFileSpace.SECTOR_SIZE), __Block);
                }

                __DiskInfo.Percents = 100;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error writing image", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Reached after success, a caught error or the early return on stop.
                __Source.Dispose();
                __Target.Dispose();
            }
        }

        public void Start()
        {
            Start(null);
        }
    }
}
