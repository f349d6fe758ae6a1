namespace NetworkCommon
{
    /// <summary>
    /// Read position in a byte array: starts at index, Read bytes consumed so far.
    /// </summary>
    public struct BytesBuffer
    {
        private byte[] _Buffer;
        private int _Index;
        private int _Read;

        public BytesBuffer(byte[] data, int index)
        {
            _Buffer = data;
            _Index = index;
            _Read = 0;
        }

        public byte[] Buffer
        {
            get { return _Buffer; }
        }

        /// <summary>
        /// Index of the next byte to read.
        /// </summary>
        public int Current
        {
            get { return _Index + _Read; }
        }

        /// <summary>
        /// Bytes read since the start index.
        /// </summary>
        public int Read
        {
            get { return _Read; }
        }

        public void AddReadSize(int size)
        {
            _Read += size;
        }
    }
}
