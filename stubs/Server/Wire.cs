// Stand-in for the game server's wire codec: the little-endian encodings of the client's ByteArray
// (src/ProtocolBuffer/Protocol.cs) and its frames: outer `u8 id | u16 len | body`; a tunnel (outer id 0 or 1)
// body `u32 len | inner | u32 session`, and towards the client also `bool lzma | u16 plainSize`.
using System;
using System.IO;
using System.Text;
using SharpCompress.Compressors.LZMA;

namespace Server
{
	/// <summary>Writes values as ByteArray.PushValue does.</summary>
	public class WireWriter
	{
		private MemoryStream mStream = new MemoryStream();
		private BinaryWriter mWriter;

		public WireWriter()
		{
			mWriter = new BinaryWriter(mStream);
		}

		public WireWriter U8(byte v) { mWriter.Write(v); return this; }
		public WireWriter Bool(bool v) { mWriter.Write(v); return this; }
		public WireWriter U16(ushort v) { mWriter.Write(v); return this; }
		public WireWriter U32(uint v) { mWriter.Write(v); return this; }
		public WireWriter I64(long v) { mWriter.Write(v); return this; }
		public WireWriter F32(float v) { mWriter.Write(v); return this; }

		/// <summary>String: u16 byte count, then UTF-8.</summary>
		public WireWriter Str(string v)
		{
			byte[] b = Encoding.UTF8.GetBytes(v ?? string.Empty);
			mWriter.Write((ushort)b.Length);
			mWriter.Write(b);
			return this;
		}

		/// <summary>Nested buffer: u32 byte count, then the bytes.</summary>
		public WireWriter Block(byte[] v)
		{
			mWriter.Write((uint)v.Length);
			mWriter.Write(v);
			return this;
		}

		public WireWriter Raw(byte[] v) { mWriter.Write(v); return this; }

		public byte[] ToArray()
		{
			mWriter.Flush();
			return mStream.ToArray();
		}
	}

	/// <summary>Reads values as ByteArray.PopValue does.</summary>
	public class WireReader
	{
		private byte[] mData;
		private int mPos;

		public WireReader(byte[] data)
		{
			mData = data;
		}

		public byte U8() { return mData[mPos++]; }
		public bool Bool() { return mData[mPos++] != 0; }
		public ushort U16() { ushort v = BitConverter.ToUInt16(mData, mPos); mPos += 2; return v; }
		public uint U32() { uint v = BitConverter.ToUInt32(mData, mPos); mPos += 4; return v; }
		public long I64() { long v = BitConverter.ToInt64(mData, mPos); mPos += 8; return v; }
		public float F32() { float v = BitConverter.ToSingle(mData, mPos); mPos += 4; return v; }

		public string Str()
		{
			int n = U16();
			string s = Encoding.UTF8.GetString(mData, mPos, n);
			mPos += n;
			return s;
		}

		public byte[] Block()
		{
			int n = (int)U32();
			byte[] b = new byte[n];
			Array.Copy(mData, mPos, b, 0, n);
			mPos += n;
			return b;
		}

		public byte[] Rest()
		{
			byte[] b = new byte[mData.Length - mPos];
			Array.Copy(mData, mPos, b, 0, b.Length);
			mPos = mData.Length;
			return b;
		}
	}

	public static class Wire
	{
		public const byte TunnelId = 0;
		public const byte CenterTunnelId = 1;
		public const byte LogoutId = 40;

		/// <summary>Outer frame: u8 id | u16 body length | body.</summary>
		public static byte[] Frame(byte id, byte[] body)
		{
			return new WireWriter().U8(id).U16((ushort)body.Length).Raw(body).ToArray();
		}

		/// <summary>
		/// A tunnel frame as the client's tunnelProtocol.UnMarshal reads it: u32 len | inner | u32 session |
		/// bool lzma | u16 plainSize, inner being `u8 id | fields`. Compressed, the block holds the 5 LZMA
		/// property bytes and the LZMA stream of the inner bytes, and plainSize is the inner's length.
		/// </summary>
		public static byte[] Tunnel(byte innerId, byte[] innerBody, uint session, bool lzma)
		{
			byte[] inner = new WireWriter().U8(innerId).Raw(innerBody).ToArray();
			byte[] block = lzma ? Compress(inner) : inner;
			byte[] body = new WireWriter().Block(block).U32(session).Bool(lzma)
				.U16(lzma ? (ushort)inner.Length : (ushort)0).ToArray();
			return Frame(TunnelId, body);
		}

		/// <summary>5 property bytes, then the raw LZMA stream (with its end marker).</summary>
		public static byte[] Compress(byte[] data)
		{
			MemoryStream packed = new MemoryStream();
			byte[] props;
			using (LzmaStream lz = new LzmaStream(new LzmaEncoderProperties(true), false, packed))
			{
				lz.Write(data, 0, data.Length);
				props = lz.Properties;
			}
			return new WireWriter().Raw(props).Raw(packed.ToArray()).ToArray();
		}
	}
}
