using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using Common;
using OSServices;
using System.IO;
using NetFSTools;

namespace USBFlasher
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        private ObservableCollection<DiskInformation> __Disks = new ObservableCollection<DiskInformation>();
        private List<ImageThread> __Threads = new List<ImageThread>();
        private bool __CloseRequested;

        public Window1()
        {
            this.InitializeComponent();

            RefreshUSBList();
        }

        /// <summary>
        /// Rebuilds the list from present disk interfaces; a disk whose DiskInformation constructor
        /// throws is skipped.
        /// </summary>
        private void RefreshUSBList()
        {
            __Disks.Clear();

            foreach (SetupAPI.DevInterfaceInfo di in SetupAPI.EnumInterfaces(SetupAPI.GUID_DEVINTERFACE_DISK, SetupAPI.SetupDIGCFlags.DIGCF_PRESENT))
            {
                try
                {
                    DiskInformation info = new DiskInformation(di, "disk");
                    if (info.HDDModel != "")
                        __Disks.Add(info);
                }
                catch { }
            }

            Flashes.ItemsSource = __Disks;
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshUSBList();
        }

        private void FlashAll_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<DiskInformation> info = new ObservableCollection<DiskInformation>();

            foreach (DiskInformation di in __Disks)
            {
                if (di.IsChecked)
                    info.Add(di);
            }

            if (info.Count == 0)
            {
                MessageBox.Show("No disks were selected, please select at least one disk to write image to.", "Disk not selected", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The image path is taken once and shared by every thread started below.
            string file = ImageName.Text;

            if (!File.Exists(file))
            {
                MessageBox.Show("Image does not exists", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // All selected drives' volumes are locked and dismounted before any write starts; if
            // one fails, no thread is started.
            if (!DismountAllVolumes(info))
            {
                MessageBox.Show("One of the volumes of USB flash drives are in use.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            int started = __Threads.Count;

            for (int j = 0; j < info.Count; j++)
            {
                ImageThread thread;
                try
                {
                    thread = new ImageThread(info[j], file);
                }
                catch (System.Exception ex)
                {
                    // A disk whose image or device cannot be opened is reported and skipped.
                    MessageBox.Show(ex.Message, "Error writing image", MessageBoxButton.OK, MessageBoxImage.Error);
                    continue;
                }

                // The dispatcher and finish handler are set before Start, so a job that ends at
                // once is still reported.
                thread.WPFSyncronizationDispatcher = Dispatcher;
                thread.OnFinish += new ManagableThreadJob.OnFinishProc(thread_OnFinish);
                thread.Start();

                __Threads.Add(thread);
            }

            // With no job started, no finish will come to enable the button again.
            if (__Threads.Count == started)
                return;

            // The button stays disabled and the closing prompt stays attached until
            // thread_OnFinish sees no other running job.
            FlashAll.IsEnabled = false;
            Closing += new System.ComponentModel.CancelEventHandler(Window1_Closing);

        }

        /// <summary>
        /// Returns while any other job is still running, so only the last one to finish reports or
        /// closes the window.
        /// </summary>
        void thread_OnFinish(ManagableThreadJob Job)
        {
            foreach (ImageThread it in __Threads)
            {
                if (it.State == ManageableThreadJobState.mtjRunning && it != Job)
                    return;
            }

            if (!__CloseRequested)
            {
                MessageBox.Show("All flash disks were imaged", "Flash finished", MessageBoxButton.OK, MessageBoxImage.Information);

                FlashAll.IsEnabled = true;
                Closing -= Window1_Closing;
            }
            else
            {
                Closing -= Window1_Closing;
                Close();
            }
        }

        void Window1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (__Threads.Count == 0)
                return;

            if (MessageBox.Show("Do you want to stop writing?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                e.Cancel = true;
                return;
            }

            // Marks that the window should close once the last stopped job reports finish.
            __CloseRequested = true;

            foreach (ImageThread it in __Threads)
            {
                if (it.State == ManageableThreadJobState.mtjRunning)
                {
                    it.Stop();
                    // Close is cancelled while any job is still running; the last job's finish
                    // handler calls Close again.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Stops at the first drive whose partitions cannot be locked and dismounted; drives
        /// handled earlier stay dismounted.
        /// </summary>
        private bool DismountAllVolumes(ObservableCollection<DiskInformation> disks)
        {
            foreach (DiskInformation di in disks)
            {
                if (!WinHelpers.LockAndDismountVolume(di.Partitions))
                        return false;
            }

            return true;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile();
        }

        private void BrowseFile()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            if (dlg.ShowDialog()==true)
            {
                ImageName.Text = dlg.FileName;
            }
        }
    }
}
