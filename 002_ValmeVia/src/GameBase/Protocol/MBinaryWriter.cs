/*
 * Writes binary data into its own growing MemoryStream. ToArray copies out what was written and
 * Clear empties the stream for reuse. WriteStringC sends strings as raw UTF-8 bytes with no length
 * prefix, followed by one zero byte.
 */
using System.Text;
using System.IO;

namespace GameBase.Protocol
{
	/// <summary>
	/// BinaryWriter
	/// 主要处理, string 在结尾处添加 \0
	/// </summary>
    public class MBinaryWriter : BinaryWriter
    {
        public MBinaryWriter()
            : base()
        {
            OutStream = new MemoryStream() ;
        }

        public void Clear()
        {
            // Shrinking to zero also pulls the stream position back to 0, so the next write starts
            // at the beginning.
            OutStream.SetLength(0);
        }

        public byte[] ToArray()
        {
            return (OutStream as MemoryStream).ToArray();
        }

        // 字符串一律要以C字符串结尾
        public void WriteStringC(string value)
        {
            byte[] toByte = Encoding.UTF8.GetBytes(value);

            // 按C字符串传输
            base.Write(toByte);
            // The parameterless base constructor uses UTF-8, so char 0 is written as a single zero
            // byte, matching what MBinaryReader.ReadStringC scans for.
            base.Write((char)0);
        }

        public override void Close()
        {
            base.Close();
            OutStream.Close();
            Dispose(true);
            OutStream.Dispose();
        }
    }
}
