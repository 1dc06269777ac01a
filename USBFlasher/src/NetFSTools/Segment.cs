namespace NetFSTools
{
    /// <summary>
    /// Byte buffer that OSFileSpace reads sectors into and writes them from.
    /// </summary>
    public class Segment
    {
        private byte[] __Data;

        public Segment(uint size)
        {
            __Data = new byte[size];
        }

        public uint Size
        {
            get
            {
                return (uint)__Data.Length;
            }
        }

        public byte[] Data
        {
            get
            {
                return __Data;
            }
        }
    }
}
