// Stand-in for the LZMA SDK (namespace SevenZip): the progress callback interface Decoder.Code accepts.
namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}
}
