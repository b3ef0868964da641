/*
 * Reads binary data from a byte array or memory stream. It adds a reader for zero-terminated UTF-8
 * strings, which finds the terminator, rewinds, then decodes the bytes without the final zero.
 */
using System.Text;
using System.IO;

namespace GameBase.Protocol
{
	/// <summary>
	/// BinaryReader
	/// </summary>
    public class MBinaryReader : BinaryReader
    {      
        public MBinaryReader(byte[] bytes) : base(new MemoryStream(bytes))
        {
        }

        public MBinaryReader(MemoryStream ms) : base(ms)
        {
        }

        public string ReadStringC()
        {
            long pos = base.BaseStream.Position;

            int count = 1;
            byte data = ReadByte();
            while (data != 0)
            {
                data = ReadByte();
                count++;
            }
            
            // Scanning consumed the string, so rewind and read it again. For "ab\0", count is 3,
            // ReadBytes returns 3 bytes, and only the first 2 are decoded.
            BaseStream.Position = pos;
            byte[] ret = ReadBytes(count);
            return Encoding.UTF8.GetString(ret, 0, ret.Length - 1);
        }

        public override void Close()
        {
            base.Close();
            Dispose(true);
        }
    }
}
