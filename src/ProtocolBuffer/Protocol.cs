/*
 * Frames game messages into byte buffers and parses them back. ByteArray is a growable byte buffer
 * with a write end (mPos), a read cursor (mTransPos) and a saved cursor for rollback. Protocol
 * subclasses write and read their fields through its PushValue and PopValue overloads in a fixed
 * order. Protocol.Marshal() starts a frame in the shared static sBuffer with a one-byte id and a
 * two-byte length placeholder, and EndMarshal later fills that placeholder. tunnelProtocol carries
 * another message as id plus body in its own mBuffer; on receipt, GetProtocol reads the inner id,
 * looks up the stub registered for it and lets that stub fill itself. Each Clone override returns
 * one static instance per type, so a decoded message is overwritten by the next message of the
 * same type.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

namespace ProtocolBuffer
{
    /// <summary>
    /// Message with an id and no body. Its frame is the three-byte header from Protocol.Marshal()
    /// with the length left at 0, which matches its empty payload.
    /// </summary>
    internal class keepAliveProtocol : Protocol
    {
        public keepAliveProtocol()
            : base(PID)
        {
        }
        public static byte PID = 6;

        /// <summary>
        /// Static initializers run in textual order, so PID is already 6 when this runs the
        /// constructor that reads it.
        /// </summary>
        public static keepAliveProtocol sKeepAlive = new keepAliveProtocol();

        /// <summary>
        /// Does not call EndMarshal, because the placeholder 0 written by the base is already the
        /// correct body length. Returns the shared sBuffer, so the bytes must be used before any
        /// other Marshal() call.
        /// </summary>
        public override ByteArray Marshal()
        {
            return base.Marshal();
        }

        public override void UnMarshal(ByteArray stream)
        {
        }

        /// <summary>
        /// Hands out the shared instance rather than a new object.
        /// </summary>
        public override Protocol Clone()
        {
            return sKeepAlive;
        }
    }
    //TunnelProtocol
    public class tunnelProtocol : Protocol
    {
        /// <summary>
        /// Field initializers run before this body, so mBuffer already exists. With a proto,
        /// mBuffer receives its id byte and then its body from Marshal(ByteArray), the layout that
        /// GetProtocol reads back. Without one, the tunnel starts empty. The tunnel's own frame id
        /// is vPID (0 by default), not the PID field.
        /// </summary>
        public tunnelProtocol(Protocol proto = null, uint vSessionID = 0, byte vPID = 0)
            : base(vPID)
        {
            mSessionID = vSessionID;

            if (proto == null) return;

            mBuffer.PushValue(proto.mProtocolID);
            proto.Marshal(mBuffer);
        }

        public static byte PID = 0;
        public static byte PCID = 1;

        //协议定义
        private static Dictionary<uint, Protocol> sProtoStubs = new Dictionary<uint, Protocol>();

        /// <summary>
        /// Written after the inner buffer in Marshal() and read back from the same position by
        /// UnMarshal.
        /// </summary>
        public uint mSessionID;
        /// <summary>
        /// Holds the inner message as id byte plus body; GetProtocol consumes it from its read
        /// cursor.
        /// </summary>
        public ByteArray mBuffer = new ByteArray(128);

        /// <summary>
        /// Shared instance handed out by Clone; it is built with no inner message and frame id 0.
        /// </summary>
        public static tunnelProtocol sTunnel = new tunnelProtocol();

        /// <summary>
        /// Replaces the inner message: Clear resets both cursors, so the old bytes are overwritten
        /// rather than appended to.
        /// </summary>
        public void createProtocol(Protocol proto)
        {
            mBuffer.Clear();
            mBuffer.PushValue(proto.mProtocolID);
            proto.Marshal(mBuffer);
        }

        /// <summary>
        /// Stores one prototype per id, and Dictionary.Add throws ArgumentException if the same id
        /// is registered twice. An id must be registered before GetProtocol can decode it.
        /// </summary>
        public static void registerProtocol(Protocol proto)
        {
            sProtoStubs.Add(proto.mProtocolID, proto);
        }

        /// <summary>
        /// Returns null if mBuffer has no byte left to read or if no stub is registered for the id;
        /// in the second case the id byte stays consumed. The byte id is widened to uint for the
        /// lookup.
        /// </summary>
        public Protocol GetProtocol()
        {
            byte pid = 0;
            if (!mBuffer.PopValue(ref pid))
            {
                return null;
            }

            Protocol stub = null;
            if (sProtoStubs.TryGetValue(pid, out stub))
            {
                // Clone yields the type's shared instance (emptied first for tunnel and script
                // messages), so the returned object is the same one that the next decode of this
                // id will overwrite.
                Protocol proto = stub.Clone();
                // UnMarshal continues from mBuffer's read cursor just past the id, so a further
                // GetProtocol call would start where this body ended.
                proto.UnMarshal(mBuffer);
                return proto;
            }

            return null;
        }

        /// <summary>
        /// Frame layout is id (1), length (2), inner byte count (4), inner bytes, session id (4).
        /// Example: a 10-byte inner buffer gives 1+2+4+10+4 = 21 bytes, and EndMarshal writes 21-3
        /// = 18 as the length.
        /// </summary>
        public override ByteArray Marshal()
        {
            ByteArray buffer = base.Marshal();

            // PushValue(ByteArray) copies mBuffer from index 0 to its write end, however far its
            // read cursor has moved.
            buffer.PushValue(mBuffer);
            buffer.PushValue(mSessionID);
            EndMarshal(buffer);

            return buffer;
        }

        /// <summary>
        /// Expects the stream's read cursor to sit at the payload, past the id and length header.
        /// After the session id it reads a flag and a size, which Marshal() does not write, so
        /// incoming tunnel frames carry two more fields than outgoing ones.
        /// </summary>
        public override void UnMarshal(ByteArray stream)
        {
            bool waslzma = false;
            ushort buffersize = 0;

            // PopValue(ByteArray) appends at mBuffer's write end, which is why Clone clears
            // sTunnel.mBuffer before this runs.
            stream.PopValue(mBuffer);
            stream.PopValue(ref mSessionID);
            stream.PopValue(ref waslzma);
            stream.PopValue(ref buffersize);
            // When the flag is set, the popped bytes go to baselogic.LZMADecompress with
            // buffersize. Create then swaps in the returned stream's array, setting the read
            // cursor to 0 and the length to that array's length.
            if (waslzma)
            {
                MemoryStream srcStream = new MemoryStream(mBuffer.GetBytes());
                MemoryStream destStream = baselogic.LZMADecompress(srcStream, buffersize);
                mBuffer.Create(destStream.GetBuffer());
            }
        }

        /// <summary>
        /// Clears the shared tunnel's buffer so the following UnMarshal fills it from empty; any
        /// message still held there is lost.
        /// </summary>
        public override Protocol Clone()
        {
            sTunnel.mBuffer.Clear();
            return sTunnel;
        }
    }
    //统一消息数据定义
    //Protocol
    public class Protocol
    {
        public Protocol(byte vProtocolID)
        {
            mProtocolID = vProtocolID;
        }

        /// <summary>
        /// First byte of every frame, and the key that tunnelProtocol uses to find a stub.
        /// </summary>
        public byte mProtocolID;

        /// <summary>
        /// One static buffer shared by every Protocol.Marshal() call. Each call clears it, so a
        /// returned frame stays valid only until the next Marshal() on any protocol.
        /// </summary>
        public static ByteArray sBuffer = new ByteArray(128);

        /// <summary>
        /// Reads the body fields from the stream's read cursor. Overrides must pop the same fields,
        /// in the same order and widths, that Marshal(ByteArray) pushes.
        /// </summary>
        public virtual void UnMarshal(ByteArray stream)
        {
        }

        /// <summary>
        /// Writes only the body, with no id or length; tunnelProtocol uses it to nest a message
        /// inside its own buffer.
        /// </summary>
        public virtual void Marshal(ByteArray stream)
        {
        }

        /// <summary>
        /// Starts a frame with the id byte and then a ushort 0 as a length placeholder, 3 bytes in
        /// all. A subclass with a body appends to the result and then calls EndMarshal.
        /// </summary>
        public virtual ByteArray Marshal()
        {
            sBuffer.Clear();

            sBuffer.PushValue(mProtocolID);
            sBuffer.PushValue((ushort)0);

            return sBuffer;
        }
        
        /// <summary>
        /// Overwrites bytes 1 and 2 with the frame length minus the 3-byte header. The value is
        /// cast to ushort, so the field covers bodies of at most 65535 bytes, and BitConverter
        /// writes it in the platform byte order.
        /// </summary>
        public void EndMarshal(ByteArray vBuffer)
        {
            uint length = vBuffer.GetLength() - sizeof(byte) - sizeof(ushort);
            BitConverter.GetBytes((ushort)length).CopyTo(vBuffer.GetBytes(), sizeof(byte));
        }

        /// <summary>
        /// Registered stubs need an override of this, since GetProtocol calls UnMarshal on whatever
        /// Clone returns.
        /// </summary>
        public virtual Protocol Clone()
        {
            return null;
        }
    }
    //ByteArray定义
    public class ByteArray
    {
        /// <summary>
        /// Numbered from 1, so TYPE_UINT is 2 and TYPE_USERDATA is 9. No ByteArray method reads or
        /// writes these values.
        /// </summary>
        public enum EDataType
        {
            TYPE_INT = 1,
            TYPE_UINT,
            TYPE_INT64,
            TYPE_DOUBLE,
            TYPE_FLOAT,
            TYPE_BOOLEAN,
            TYPE_STRING,
            TYPE_TABLE,
            TYPE_USERDATA
        };

        /// <summary>
        /// Starts empty with capacity vSize. The growth in each fixed-size PushValue doubles the
        /// capacity once, so the capacity must be nonzero and at least as large as the widest
        /// single value pushed.
        /// </summary>
        public ByteArray(uint vSize = 128)
        {
            mRecordPos = 0;
            mTransPos = 0;
            mPos = 0;
            mSize = vSize;
            mBytes = new byte[mSize];
        }

        /// <summary>
        /// Wraps buf without copying and treats all of it as written data, so reads run from index
        /// 0 to buf.Length. In-place changes such as the shift done by Commit show up in the
        /// caller's array.
        /// </summary>
        public ByteArray(byte[] buf)
        {
            mRecordPos = 0;
            mTransPos = 0;
            mPos = (uint)buf.Length;
            mSize = (uint)buf.Length;
            mBytes = buf;
        }
        
        /// <summary>
        /// Scratch stream shared by all ByteArray instances for the byte copies in
        /// PushValue(ByteArray), PopValue/PopValueEx(ByteArray), Insert and Erase. Each use rewinds
        /// it to 0, writes, rewinds and reads back, so these copies must not interleave.
        /// </summary>
        private static MemoryStream sTempStream = new MemoryStream(65535);
        /// <summary>
        /// Same as the array constructor, but rebinds an existing instance, discarding its previous
        /// bytes and cursors.
        /// </summary>
        public void Create(byte[] buf)
        {
            mRecordPos = 0;
            mTransPos = 0;
            mPos = (uint)buf.Length;
            mSize = (uint)buf.Length;
            mBytes = buf;
        }

        /// <summary>
        /// Saves the read cursor so that a multi-step read can be undone: call TransBegin, pop the
        /// fields, then call Rollback if any pop returned false or Commit once all succeed.
        /// </summary>
        public void TransBegin()
        {
            mRecordPos = mTransPos;
        }

        public void Rollback()
        {
            mTransPos = mRecordPos;
        }

        /// <summary>
        /// Drops the bytes already read by moving the unread tail to index 0, then resets the read
        /// cursor. Example: with 50 bytes written and 20 read, 30 bytes move to the front and the
        /// length becomes 30. The saved cursor is left unchanged.
        /// </summary>
        public void Commit()
        {
            Erase(0, mTransPos);
            mTransPos = 0;
        }

        public byte[] GetBytes()
        {
            return mBytes;
        }

        /// <summary>
        /// Capacity of mBytes, which can exceed GetLength.
        /// </summary>
        public uint GetSize()
        {
            return mSize;
        }

        /// <summary>
        /// Bytes written so far; this is also the read limit for every PopValue.
        /// </summary>
        public uint GetLength()
        {
            return mPos;
        }

        public bool IsEnd()
        {
            return mTransPos == mPos;
        }

        /// <summary>
        /// Each fixed-size push grows the buffer at most once, by doubling its capacity (for
        /// example 128 to 256). If the new capacity passes 65535 it logs through Debug.Log but
        /// still resizes.
        /// </summary>
        public void PushValue(byte vByteValue)
        {
            if (mPos + 1 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            mBytes[mPos] = vByteValue;
            mPos += 1;
        }

        public void PushValue(int vIntValue)
        {
            if (mPos + 4 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            // BitConverter writes in the platform byte order, and the matching PopValue reads it
            // back the same way.
            BitConverter.GetBytes(vIntValue).CopyTo(mBytes, mPos);
            mPos += 4;
        }

        public void PushValue(uint vUIntValue)
        {
            if (mPos + 4 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(vUIntValue).CopyTo(mBytes, mPos);
            mPos += 4;
        }
        
        public void PushValue(short vShortValue)
        {
            if (mPos + 2 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(vShortValue).CopyTo(mBytes, mPos);
            mPos += 2;
        }

        public void PushValue(ushort vUShortValue)
        {
            if (mPos + 2 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(vUShortValue).CopyTo(mBytes, mPos);
            mPos += 2;
        }

        public void PushValue(float vFloatValue)
        {
            if (mPos + 4 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(vFloatValue).CopyTo(mBytes, mPos);
            mPos += 4;
        }

        public void PushValue(double vDoubleValue)
        {
            if (mPos + 8 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(vDoubleValue).CopyTo(mBytes, mPos);
            mPos += 8;
        }

        public void PushValue(long vLongValue)
        {
            if (mPos + 8 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(vLongValue).CopyTo(mBytes, mPos);
            mPos += 8;
        }
        /// <summary>
        /// BitConverter encodes a bool as a single byte, 1 or 0.
        /// </summary>
        public void PushValue(bool value)
        {
            if (mPos + 1 > mSize)
            {
                mSize = mSize + mSize;
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(value).CopyTo(mBytes, mPos);
            mPos += 1;
        }

        /// <summary>
        /// Layout is a ushort byte count followed by the UTF-8 bytes, read back by PopValue(ref
        /// string). Growth takes the larger of exact need and doubling: capacity 128, length 120
        /// and a 300-byte string give max(128+302, 256) = 430.
        /// </summary>
        public void PushValue(string value)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
            if (mPos + bytes.Length + 2 > mSize)
            {
                mSize = Math.Max(mSize + (uint)bytes.Length + 2, mSize + mSize);
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes((ushort)bytes.Length).CopyTo(mBytes, mPos);
            mPos += 2;
            bytes.CopyTo(mBytes, mPos);
            mPos += (uint)bytes.Length;
        }

        /// <summary>
        /// Layout is a uint byte count followed by all of the octets' written bytes from index 0,
        /// read back by PopValue(ByteArray). The bytes pass through sTempStream into mBytes at the
        /// write end.
        /// </summary>
        public void PushValue(ByteArray octets)
        {
            if (mPos + octets.GetLength() + 4 > mSize)
            {
                mSize = Math.Max(mSize + octets.GetLength() + 4, mSize + mSize);
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            BitConverter.GetBytes(octets.GetLength()).CopyTo(mBytes, mPos);
            mPos += 4;

            sTempStream.Position = 0;
            sTempStream.Write(octets.GetBytes(), 0, (int)octets.GetLength());
            sTempStream.Position = 0;
            sTempStream.Read(mBytes, (int)mPos, (int)octets.GetLength());
            mPos += octets.GetLength();
        }

        /// <summary>
        /// Every PopValue checks against the written length, not the capacity. On failure it
        /// returns false without moving the read cursor or touching vValue.
        /// </summary>
        public bool PopValue(ref byte vValue)
        {
            if (mTransPos + 1 > GetLength()) 
                return false;

            vValue = mBytes[mTransPos];
            mTransPos = mTransPos + 1;
            return true;
        }

        public bool PopValue(ref int vValue)
        {
            if (mTransPos + 4 > GetLength()) 
                return false;

            vValue = BitConverter.ToInt32(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 4;
            return true;
        }

        public bool PopValue(ref uint vValue)
        {
            if (mTransPos + 4 > GetLength()) 
                return false;

            vValue = BitConverter.ToUInt32(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 4;
            return true;
        }
        
        public bool PopValue(ref short vValue)
        {
            if (mTransPos + 2 > GetLength()) 
                return false;

            vValue = BitConverter.ToInt16(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 2;
            return true;
        }

        public bool PopValue(ref ushort vValue)
        {
            if (mTransPos + 2 > GetLength()) 
                return false;

            vValue = BitConverter.ToUInt16(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 2;
            return true;
        }

        public bool PopValue(ref float vValue)
        {
            if (mTransPos + 4 > GetLength()) 
                return false;

            vValue = BitConverter.ToSingle(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 4;
            return true;
        }

        public bool PopValue(ref double vValue)
        {
            if (mTransPos + 8 > GetLength()) 
                return false;

            vValue = BitConverter.ToDouble(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 8;
            return true;
        }

        public bool PopValue(ref long vValue)
        {
            if (mTransPos + 8 > GetLength()) 
                return false;

            vValue = BitConverter.ToInt64(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 8;
            return true;
        }

        public bool PopValue(ref bool vValue)
        {
            if (mTransPos + 1 > GetLength()) 
                return false;

            vValue = BitConverter.ToBoolean(mBytes, (int)mTransPos);
            mTransPos = mTransPos + 1;
            return true;
        }

        /// <summary>
        /// If the prefix reads but the bytes do not fit, it returns false with the 2-byte prefix
        /// already consumed; bracket the call with TransBegin and Rollback to retry. A length of 0
        /// yields an empty string.
        /// </summary>
        public bool PopValue(ref string vValue)
        {
            ushort length = 0;
            if (!PopValue(ref length))
                return false;

            if (mTransPos + length > GetLength()) 
                return false;

            vValue = System.Text.Encoding.UTF8.GetString(mBytes, (int)mTransPos, length);
            mTransPos = mTransPos + length;

            return true;
        }

        /// <summary>
        /// Same as PopValue(ref string), but with a 4-byte uint length prefix.
        /// </summary>
        public bool PopValueEx(ref string vValue)
        {
            uint length = 0;
            if (!PopValue(ref length))
                return false;

            if (mTransPos + length > GetLength())
                return false;

            vValue = System.Text.Encoding.UTF8.GetString(mBytes, (int)mTransPos, (int)length);
            mTransPos = mTransPos + length;

            return true;
        }

        /// <summary>
        /// Ushort-prefixed form of PopValue(ByteArray). It appends the bytes after the octets'
        /// existing content, growing octets to the larger of exact need and double. A zero prefix
        /// returns true and leaves octets unchanged.
        /// </summary>
        public bool PopValueEx(ByteArray octets)
        {
            ushort length = 0;
            if (!PopValue(ref length))
                return false;

            if (length == 0) return true;

            if (mTransPos + length > GetLength()) 
                return false;

            if (octets.mPos + length > octets.mSize)
            {
                octets.mSize = Math.Max(octets.mSize + length, octets.mSize + octets.mSize);
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref octets.mBytes, (int)octets.mSize);
            }

            sTempStream.Position = 0;
            sTempStream.Write(GetBytes(), (int)mTransPos, length);
            sTempStream.Position = 0;
            sTempStream.Read(octets.GetBytes(), (int)octets.mPos, length);
            octets.mPos = octets.mPos + length;
            mTransPos = mTransPos + length;
            
            return true;
        }

        /// <summary>
        /// Reads the uint-prefixed layout written by PushValue(ByteArray) and appends it to octets
        /// at their write end, so callers clear octets first to get only this block. On a short
        /// stream it returns false with the 4-byte prefix consumed.
        /// </summary>
        public bool PopValue(ByteArray octets)
        {
            uint length = 0;
            if (!PopValue(ref length))
                return false;

            if (length == 0) return true;

            if (mTransPos + length > GetLength()) 
                return false;

            if (octets.mPos + length > octets.mSize)
            {
                octets.mSize = Math.Max(octets.mSize + length, octets.mSize + octets.mSize);
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref octets.mBytes, (int)octets.mSize);
            }

            sTempStream.Position = 0;
            sTempStream.Write(GetBytes(), (int)mTransPos, (int)length);
            sTempStream.Position = 0;
            sTempStream.Read(octets.GetBytes(), (int)octets.mPos, (int)length);
            octets.mPos = octets.mPos + length;
            mTransPos = mTransPos + length;

            return true;
        }

        /// <summary>
        /// Appends vBuffer's bytes from vStartIndex to vStartIndex+vCount-1 at this buffer's write
        /// end. A range past vBuffer's written length is ignored without error. Growth adds at
        /// least vBuffer's whole length, which covers vCount.
        /// </summary>
        public void Insert(ByteArray vBuffer, uint vStartIndex, uint vCount)
        {
            if (vStartIndex > vBuffer.GetLength()) return;
            if (vStartIndex + vCount > vBuffer.GetLength()) return;

            if (mPos + vCount > mSize)
            {
                mSize = Math.Max(mSize + vBuffer.GetLength(), mSize + mSize);
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            sTempStream.Position = 0;
            sTempStream.Write(vBuffer.GetBytes(), (int)vStartIndex, (int)vCount);
            sTempStream.Position = 0;
            sTempStream.Read(mBytes, (int)mPos, (int)vCount);
            mPos = mPos + vCount;            
        }

        /// <summary>
        /// Appends all of vBuffer's written bytes, whatever its read cursor.
        /// </summary>
        public void Insert(ByteArray vBuffer)
        {
            if (mPos + vBuffer.GetLength() > mSize)
            {
                mSize = Math.Max(mSize + vBuffer.GetLength(), mSize + mSize);
                if (mSize > 65535) Debug.Log("内存分配过大 - " + mSize);
                Array.Resize(ref mBytes, (int)mSize);
            }

            sTempStream.Position = 0;
            sTempStream.Write(vBuffer.GetBytes(), 0, (int)vBuffer.GetLength());
            sTempStream.Position = 0;
            sTempStream.Read(mBytes, (int)mPos, (int)vBuffer.GetLength());
            mPos = mPos + vBuffer.GetLength();
        }

        /// <summary>
        /// Moves the bytes after startIndex+count to index 0 and sets the length to their count.
        /// Read cursors are not adjusted, so Commit resets its own. Out-of-range arguments are
        /// ignored.
        /// </summary>
        public void Erase(uint startIndex, uint count)
        {
            if (startIndex > GetLength()) return;
            if (startIndex + count > GetLength()) return;

            sTempStream.Position = 0;
            sTempStream.Write(mBytes, (int)(startIndex + count), (int)(GetLength() - (startIndex + count)));
            sTempStream.Position = 0;
            sTempStream.Read(mBytes, 0, (int)(GetLength() - (startIndex + count)));
            mPos = GetLength() - (startIndex + count);
        }

        /// <summary>
        /// Resets all three positions but keeps mBytes and its capacity, so later pushes overwrite
        /// the old bytes without reallocating.
        /// </summary>
        public void Clear()
        {
            mRecordPos = 0;
            mTransPos = 0;
            mPos = 0;
        }

        //读取位置
        public uint mPos;
        /// <summary>
        /// Read cursor advanced by each successful PopValue; it stays between 0 and mPos.
        /// </summary>
        public uint mTransPos;
        /// <summary>
        /// Set by TransBegin and restored into mTransPos by Rollback.
        /// </summary>
        public uint mRecordPos;

        /// <summary>
        /// Capacity, kept equal to mBytes.Length by every resize.
        /// </summary>
        private uint mSize;

        //缓冲
        public byte[] mBytes;
    }
    //enterscenecompletenotice
    public class enterSceneCompleteProtocol : Protocol
    {
        /// <summary>
        /// Ids arrive as uint and are widened into long fields, which go on the wire as 8 bytes
        /// each.
        /// </summary>
        public enterSceneCompleteProtocol(uint vUserID = 0, uint vRoleID = 0, string rRoleName = "",
            uint vLineID = 0, uint vSeedID = 0, uint vSceneID = 0, float vPosX = 0, float vPosY = 0)
            : base(PID)
        {
            mUserID = vUserID;
            mRoleID = vRoleID;
            mRoleName = rRoleName;
            mLineID = vLineID;
            mSeedID = vSeedID;
            mSceneID = vSceneID;
            mPosX = vPosX;
            mPosY = vPosY;
        }

        public const byte PID = 16;
        public long mUserID;
        public long mRoleID;
        public string mRoleName;
        public uint mLineID;
        public long mSeedID;
        public uint mSceneID;
        public float mPosX;
        public float mPosY;

        public static enterSceneCompleteProtocol enterSceneComplete = new enterSceneCompleteProtocol();

        /// <summary>
        /// Body layout is 8+8+(2+name)+4+8+4+4+4 bytes, so a 3-byte name gives 45. UnMarshal pops
        /// the same fields in the same order.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mUserID);
            stream.PushValue(mRoleID);
            stream.PushValue(mRoleName);
            stream.PushValue(mLineID);
            stream.PushValue(mSeedID);
            stream.PushValue(mSceneID);
            stream.PushValue(mPosX);
            stream.PushValue(mPosY);
        }

        /// <summary>
        /// Pop results are ignored, so on a short stream the remaining fields keep their values
        /// from the previous message decoded into this shared instance.
        /// </summary>
        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mUserID);
            stream.PopValue(ref mRoleID);
            stream.PopValue(ref mRoleName);
            stream.PopValue(ref mLineID);
            stream.PopValue(ref mSeedID);
            stream.PopValue(ref mSceneID);
            stream.PopValue(ref mPosX);
            stream.PopValue(ref mPosY);
        }

        public override Protocol Clone()
        {
            return enterSceneComplete;
        }
    };
    //destroyEntity
    public class destroyEntityProtocol : Protocol
    {
        public destroyEntityProtocol(uint vEntityID = 0)
            : base(PID)
        {
            mEntityID = vEntityID;
        }

        public const byte PID = 17;
        public long mEntityID;

        public static destroyEntityProtocol destroyEntity = new destroyEntityProtocol();

        /// <summary>
        /// Body is the id as a long, 8 bytes.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mEntityID);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mEntityID);
        }

        public override Protocol Clone()
        {
            return destroyEntity;
        }
    };
    //createEntity
    public class createEntityProtocol : Protocol
    {
        public createEntityProtocol(uint vEntityID = 0, string rViewType = "", ushort vPosX = 0, ushort vPosY = 0,
            ushort rDir = 0)
            : base(PID)
        {
            mEntityID = vEntityID;
            mViewType = rViewType;
            mPosX = vPosX;
            mPosY = vPosY;
            mDir = rDir;
        }

        public const byte PID = 18;

        public long mEntityID;
        public string mViewType;
        public ushort mPosX;
        public ushort mPosY;
        public ushort mDir;

        public static createEntityProtocol createEntity = new createEntityProtocol();

        /// <summary>
        /// Body is an 8-byte id, a ushort-prefixed view type and three ushorts; a view type of
        /// "abc" gives 8+5+6 = 19 bytes.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mEntityID);
            stream.PushValue(mViewType);
            stream.PushValue(mPosX);
            stream.PushValue(mPosY);
            stream.PushValue(mDir);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mEntityID);
            stream.PopValue(ref mViewType);
            stream.PopValue(ref mPosX);
            stream.PopValue(ref mPosY);
            stream.PopValue(ref mDir);
        }

        public override Protocol Clone()
        {
            return createEntity;
        }
    };

    public class scriptProtocol : Protocol
    {
        /// <summary>
        /// mBuffer is whatever the caller passes, null by default. Marshal pushes it, so it must be
        /// set before sending.
        /// </summary>
        public scriptProtocol(ByteArray buffer = null)
            : base(PID)
        {
            mBuffer = buffer;
        }

        public const byte PID = 20;

        public ByteArray mBuffer;

        public static scriptProtocol sScriptProto = new scriptProtocol();
        /// <summary>
        /// Writes mBuffer as a uint byte count followed by its bytes from index 0.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mBuffer);
        }
        /// <summary>
        /// Creates mBuffer on first use, then appends the popped block to it; Clone empties it
        /// beforehand.
        /// </summary>
        public override void UnMarshal(ByteArray stream)
        {
            if (mBuffer == null) mBuffer = new ByteArray();
            stream.PopValue(mBuffer);
        }
        /// <summary>
        /// Gives the shared instance an empty buffer, so the next UnMarshal holds only the incoming
        /// block.
        /// </summary>
        public override Protocol Clone()
        {
            if (sScriptProto.mBuffer == null)
                sScriptProto.mBuffer = new ByteArray();
            else
                sScriptProto.mBuffer.Clear();
            return sScriptProto;
        }
    }

    public class redirectSceneProtocol : Protocol
    {
        public redirectSceneProtocol(string rSceneName = "", string rResName = "", uint sceneID = 0)
            : base(PID)
        {
            mSceneName = rSceneName;
            mResName = rResName;
            mSceneID = sceneID;
        }

        public const byte PID = 32;
        public string mSceneName;
        public string mResName;
        public uint mSceneID;


        public static redirectSceneProtocol redirectScene = new redirectSceneProtocol();

        /// <summary>
        /// Body is two ushort-prefixed UTF-8 strings followed by a uint scene id.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mSceneName);
            stream.PushValue(mResName);
            stream.PushValue(mSceneID);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mSceneName);
            stream.PopValue(ref mResName);
            stream.PopValue(ref mSceneID);
        }

        public override Protocol Clone()
        {
            return redirectScene;
        }
    };

    public class redirectSceneEndProtocol : Protocol
    {
        public redirectSceneEndProtocol()
            : base(PID)
        {
        }

        public const byte PID = 33;

        public static redirectSceneEndProtocol redirectSceneEnd = new redirectSceneEndProtocol();

        /// <summary>
        /// Empty body: when nested in a tunnel, this message is only its id byte 33.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
        }

        public override void UnMarshal(ByteArray stream)
        {
        }

        public override Protocol Clone()
        {
            return redirectSceneEnd;
        }
    };

    public class rePositionNoticeProtocol : Protocol
    {
        public rePositionNoticeProtocol(float vPosX = 0, float vPosY = 0)
            : base(PID)
        {
            mPosX = vPosX;
            mPosY = vPosY;
        }

        public const byte PID = 38;
        public float mPosX;
        public float mPosY;


        public static rePositionNoticeProtocol rePositionNotice = new rePositionNoticeProtocol();

        /// <summary>
        /// Body is two floats, 8 bytes.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mPosX);
            stream.PushValue(mPosY);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mPosX);
            stream.PopValue(ref mPosY);
        }

        public override Protocol Clone()
        {
            return rePositionNotice;
        }
    }

    public class returnLoginProtocol : Protocol
    {
        public returnLoginProtocol()
            : base(PID)
        {
        }

        public const byte PID = 39;

        public static returnLoginProtocol returnLogin = new returnLoginProtocol();

        /// <summary>
        /// Empty body, as with redirectSceneEndProtocol.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
        }

        public override void UnMarshal(ByteArray stream)
        {
        }

        public override Protocol Clone()
        {
            return returnLogin;
        }
    }

    public class logoutProtocol : Protocol
    {
        public logoutProtocol(string rReason = "")
            : base(PID)
        {
            mReason = rReason;
        }

        public const byte PID = 40;
        public string mReason;


        public static logoutProtocol logoutProto = new logoutProtocol();

        /// <summary>
        /// Body is the reason as a ushort-prefixed UTF-8 string.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mReason);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mReason);
        }

        public override Protocol Clone()
        {
            return logoutProto;
        }
    }

    public class returnRoleProtocol : Protocol
    {
        public returnRoleProtocol(long userID = 0)
            : base(PID)
        {
            mUserID = userID;
        }

        public const byte PID = 41;

        public long mUserID;


        public static returnRoleProtocol returnRoleProto = new returnRoleProtocol();

        /// <summary>
        /// Body is the user id as an 8-byte long.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mUserID);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mUserID);
        }

        public override Protocol Clone()
        {
            return returnRoleProto;
        }
    }

    //传送(pc端使用消息协议，别的平台走gm指令)
    public class teleportProtocol : Protocol
    {
        public teleportProtocol(float posX = 0, float posY = 0)
            : base(PID)
        {
            mPosX = posX;
            mPosY = posY;
        }
        public const byte PID = 42;

        public float mPosX;
        public float mPosY;

        public static teleportProtocol teleportProto = new teleportProtocol();
        /// <summary>
        /// Body is two floats, the same layout as rePositionNoticeProtocol but under id 42.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {
            stream.PushValue(mPosX);
            stream.PushValue(mPosY);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue(ref mPosX);
            stream.PopValue(ref mPosY);
        }
        public override Protocol Clone()
        {
            return teleportProto;
        }
    }

	//帐号首次登录
    public class accountFirstLogin : Protocol
    {
		public accountFirstLogin(long userID=0,uint groupID=0, bool isAccFirstLogin = false)
			: base(PID)
		{
			mUserID = userID;
			mGroupID = groupID;
			mIsAccFirstLogin = isAccFirstLogin;
		}

        public const byte PID = 53;
		public long mUserID;
		public uint mGroupID;
		public bool mIsAccFirstLogin;   //帐号是否首次登陆

		public static accountFirstLogin accountFirstLoginProto = new accountFirstLogin(0, 0, false);

        /// <summary>
        /// Body is a long user id, a uint group id and a one-byte bool, 13 bytes in all.
        /// </summary>
        public override void Marshal(ByteArray stream)
        {

			stream.PushValue(mUserID);
			stream.PushValue(mGroupID);
			stream.PushValue(mIsAccFirstLogin);
        }

        public override void UnMarshal(ByteArray stream)
        {
			stream.PopValue(ref mUserID);
			stream.PopValue(ref mGroupID);
			stream.PopValue(ref mIsAccFirstLogin);
        }

        public override Protocol Clone()
        {
			return accountFirstLoginProto;
        }
    }
    

}
