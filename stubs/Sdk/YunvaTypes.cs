// Stand-in for the YunvaIM voice SDK (namespace YunvaIM): enums, response classes and the log switch src uses.
namespace YunvaIM
{
	public enum LogLevel
	{
		TRACE
	}

	public enum ProtocolEnum
	{
		IM_RECORD_VOLUME_NOTIFY
	}

	public enum Yvimspeech_language
	{
		im_speech_zn
	}

	public enum yvimspeech_outlanguage
	{
		im_speechout_traditional
	}

	public class ImThirdLoginResp
	{
		public int result;
		public string msg;
		public int userId;
		public string nickName;
	}

	public class ImChannelLoginResp
	{
		public int result;
	}

	public class ImRecordStopResp
	{
		public string strfilepath;
		// Length of the recording in whole seconds.
		public uint time;
	}

	public class ImSpeechStopResp
	{
		public int result;
		public string text;
		public string url;
	}

	public class ImRecordFinishPlayResp
	{
	}

	public class ImRecordVolumeNotify
	{
		public int v_volume;
	}

	public static class YunvaLogPrint
	{
		static LogLevel level;

		public static void YvLog_setLogLevel(LogLevel level)
		{
			YunvaLogPrint.level = level;
		}
	}
}
