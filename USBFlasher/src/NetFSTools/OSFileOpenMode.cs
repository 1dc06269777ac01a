namespace NetFSTools
{
    public enum OSFileOpenMode
    {
        /// <summary>
        /// Read an existing file or device.
        /// </summary>
        omFileOpen,
        /// <summary>
        /// Read and write an existing device.
        /// </summary>
        omDeviceWrite
    }
}
