// Stand-in for the LZMA SDK (SevenZip.Compression.LZMA.Decoder): hands on to SharpCompress 1.0.0's LZMA
// decoder (LzmaStream). SetDecoderProperties takes the 5 property bytes (lc/lp/pb byte, dictionary size);
// Code decodes raw LZMA data from inStream into outStream: outSize bytes, or up to the end marker when
// outSize is -1. inSize is not needed (the LZMA SDK's decoder does not rely on it either).
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Decoder
	{
		byte[] properties;

		public void SetDecoderProperties(byte[] properties)
		{
			if (properties == null || properties.Length < 5) throw new ArgumentException("LZMA properties need 5 bytes");
			this.properties = new byte[5];
			Array.Copy(properties, this.properties, 5);
		}

		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			// Not disposed: disposing the LzmaStream would close inStream, which the LZMA SDK leaves open.
			LzmaStream lzma = new LzmaStream(properties, inStream, -1, outSize);
			byte[] buffer = new byte[64 * 1024];
			long written = 0;
			while (outSize < 0 || written < outSize) {
				int want = buffer.Length;
				if (outSize >= 0 && outSize - written < want) want = (int)(outSize - written);
				int n = lzma.Read(buffer, 0, want);
				if (n <= 0) break;
				outStream.Write(buffer, 0, n);
				written += n;
				if (progress != null) progress.SetProgress(-1, written);
			}
		}
	}
}
