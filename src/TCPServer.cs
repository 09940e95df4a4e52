/*
 * Exchanges values over a TCP stream as zero-terminated UTF-8 text. TCPWriter turns byte arrays
 * and streams into JSON text, and objects into their type name followed by their JSON, ending each
 * piece with a zero byte. TCPReader buffers incoming bytes and splits them at those zeros, so its
 * Read methods must be called in the same order as the matching Write calls. Both sides build
 * their JSON serializer from the same factory.
 */
using System;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.IO;

namespace HQ
{
    public class TCPReader
    {
        NetworkStream mStream;
        byte[] mBuffer;
        int mBufferDataLength;  // Amount of data actually loaded into buffer
        int mBufferDataUsed;    // Amount of data already read from buffer
        Newtonsoft.Json.JsonSerializer mSerializer;
        System.Net.Sockets.TcpClient mClient;

        public TCPReader(NetworkStream inStream, TcpClient inClient)
        {
            mStream = inStream;
            mClient = inClient;
            mSerializer = DevSupport.JsonConverters.CreateSerializer();
        }
        /// <summary>
        /// Keeps unread bytes by copying them to the front of a new array with inLength free bytes
        /// after them. With nothing unread, it reuses the array if it is large enough and resets
        /// both counters. For example, 1024 bytes loaded with 1000 used moves 24 bytes into a
        /// 1048-byte array.
        /// </summary>
        void CreateBuffer(int inLength = 1024)
        {
            int remaining = mBufferDataLength - mBufferDataUsed;
            if (mBuffer != null && remaining > 0)
            {
                byte[] newBuffer = new byte[inLength + remaining];
                for (int i = 0, j = mBufferDataUsed; i < remaining; ++i, ++j)
                    newBuffer[i] = mBuffer[j];
                mBuffer = newBuffer;
                mBufferDataLength = remaining;
                mBufferDataUsed = 0;
            }
            else
            {
                if (mBuffer == null || inLength > mBuffer.Length)
                    mBuffer = new byte[inLength];
                mBufferDataLength = 0;
                mBufferDataUsed = 0;
            }
        }
        /// <summary>
        /// Drains every byte currently available into the buffer, making room whenever fewer than
        /// 512 free bytes remain, and reports whether anything was read.
        /// </summary>
        bool Buffer()
        {
            if (!mStream.DataAvailable)
                return false; // Nothing new

            while (mStream.DataAvailable)
            {
                int remaining = mBuffer == null ? 0 : mBuffer.Length - mBufferDataLength;
                if (remaining < 512)
                {
                    CreateBuffer(1024);
                    remaining = mBuffer.Length - mBufferDataLength;
                }
                int dataLength = mStream.Read(mBuffer, mBufferDataLength, remaining);
                mBufferDataLength += dataLength;
            }

            return true;
        }
        public Stream ReadStream()
        {
            byte[] data = ReadByteArray();
            if (data == null)
                return null;
            MemoryStream result = new MemoryStream();
            result.Write(data, 0, data.Length);
            return result;
        }
        public byte[] ReadByteArray()
        {
            string ret = ReadString();
            if (string.IsNullOrEmpty(ret))
                return null;

            StringReader writer = new StringReader(ret);
            return mSerializer.Deserialize(writer, typeof(byte[])) as byte[];
        }
        public object ReadObject()
        {
            string typeStr = ReadString();
            if(string.IsNullOrEmpty(typeStr))
                return null;

            // A type is built from the received name only if it comes from this assembly or the
            // core library, and the same holds for its element and generic argument types. Any
            // other type returns null.
            Type type = Type.GetType(typeStr);
            if (type == null || !IsKnownType(type))
                return null;

            Newtonsoft.Json.Linq.JObject obj = ReadJObject();
            if (obj == null)
                return null;

            return obj.ToObject(type, mSerializer);
        }
        /// <summary>
        /// For example, List&lt;string&gt; passes because both its generic definition and its
        /// argument live in the core library.
        /// </summary>
        private static bool IsKnownType(Type type)
        {
            if (type.HasElementType)
                return IsKnownType(type.GetElementType());
            if (type.IsGenericType)
            {
                foreach (Type arg in type.GetGenericArguments())
                    if (!IsKnownType(arg))
                        return false;
            }
            System.Reflection.Assembly asm = type.Assembly;
            return asm == typeof(TCPReader).Assembly || asm == typeof(object).Assembly;
        }
        public Newtonsoft.Json.Linq.JObject ReadJObject()
        {
            string str = ReadString();
            if (string.IsNullOrEmpty(str))
                return null;
            return Newtonsoft.Json.Linq.JObject.Parse(str);
        }
        /// <summary>
        /// Scans from the first unread byte for a zero or a carriage return, waiting up to 30
        /// seconds in total for more data while the client stays connected. The terminator is
        /// consumed but is not part of the returned text.
        /// </summary>
        public string ReadLine()
        {
            try
            {
                DateTime startTime = DateTime.Now;
                int start = mBufferDataUsed;
                int offset = start;
                while (mClient.Connected)
                {
                    if (offset >= mBufferDataLength)
                    {
                        if (!Buffer())
                        {
                            if ((DateTime.Now - startTime).TotalSeconds > 30)
                                return null;
                            Thread.Yield(); // Data hasn't shown up yet, but hasn't timed out either
                            continue;
                        }
                    }
                    byte b = mBuffer[offset++];
                    if (b == 0 || b == '\r')
                    {
                        int count = offset - start;
                        if (count == 1)
                            return "";  // terminated with empty line                        

                        string ret = Encoding.UTF8.GetString(mBuffer, start, count-1);
                        mBufferDataUsed += count;
                        return ret;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }
        /// <summary>
        /// Reads one zero-terminated UTF-8 string and advances past the zero. While no data arrives
        /// it yields to other threads, or sleeps a second when none is ready. It gives up with null
        /// after 30 seconds or on disconnect.
        /// </summary>
        public string ReadString()
        {
            try
            {
                DateTime startTime = DateTime.Now;
                int start = mBufferDataUsed;
                int offset = start;
                while (true)
                {
                    if (offset >= mBufferDataLength)
                    {
                        if (!mClient.Connected)
                            return null;
                        if (!Buffer())
                        {
                            if ((DateTime.Now - startTime).TotalSeconds > 30)
                                return null;
                            if (Thread.Yield())
                                continue;
                            Thread.Sleep(1000);  // No other thread was ready to run
                            continue;
                        }
                        // Refilling may shift unread bytes to the front of the buffer, so the scan
                        // restarts at the new first unread byte.
                        offset = start = mBufferDataUsed;
                    }
                    byte b = mBuffer[offset++];
                    if (b == 0)
                        break;
                }
                {
                    // For example, the bytes h, i, 0 give a count of 3, the string hi, and an
                    // advance of three bytes.
                    int count = offset - start;
                    var ret = Encoding.UTF8.GetString(mBuffer, start, count-1);
                    mBufferDataUsed += count;
                    return ret;
                }
            }
            catch (Exception e)
            {
                App.Logger.gLogger.Error(e, "TCPReader - ReadString");
            }
            return null;
        }
    }

    public class TCPWriter
    {
        NetworkStream mStream;
        Newtonsoft.Json.JsonSerializer mSerializer;

        public TCPWriter(NetworkStream inStream)
        {
            mStream = inStream;
            mSerializer = DevSupport.JsonConverters.CreateSerializer();
        }
        /// <summary>
        /// Copies the stream's content into a byte array and sends it as JSON, matching
        /// ReadByteArray and ReadStream on the reader.
        /// </summary>
        public void Write(Stream inStream)
        {
            byte[] buffer = new byte[inStream.Length];
            inStream.Read(buffer, 0, (int)inStream.Length);
            this.Write(buffer);
        }
        public void Write(byte[] inBuffer)
        {
            StringWriter writer = new StringWriter();
            mSerializer.Serialize(writer, inBuffer);
            var data = writer.ToString();
            this.Write(data);
        }
        public void Write(object data)
        {
            // The full type name is sent first so that ReadObject can resolve it with Type.GetType
            // before parsing the JSON that follows.
            this.Write(data.GetType().FullName);
            var jdata = Newtonsoft.Json.Linq.JObject.FromObject(data, mSerializer);
            this.Write(jdata);
        }
        public void Write(Newtonsoft.Json.Linq.JObject data)
        {
            string str = data.ToString();
            this.Write(str);
        }
        /// <summary>
        /// Sends the text, then a carriage return and a zero through Write, then one more zero
        /// byte.
        /// </summary>
        public void WriteLine(string line)
        {
            var buffer = Encoding.UTF8.GetBytes(line);
            mStream.Write(buffer, 0, buffer.Length);
            this.Write("\r");
            mStream.WriteByte((byte)0);
        }
        /// <summary>
        /// Each string is followed by the zero byte that ReadString splits on. Write errors are
        /// swallowed.
        /// </summary>
        public void Write(string line)
        {
            try
            {
                var buffer = Encoding.UTF8.GetBytes(line);
                mStream.Write(buffer, 0, buffer.Length);
                mStream.WriteByte((byte)0);
            }
            catch { }
        }
    }
}
