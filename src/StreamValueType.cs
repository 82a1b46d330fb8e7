/// <summary>
/// Type tags of the value stream that luahelper writes into a ByteArray and reads back (and that
/// script messages carry on the wire). The numbers follow ByteArray.EDataType.
/// </summary>
public enum StreamValueType
{
	SVT_None = 0,
	SVT_Double = 4,
	SVT_Float = 5,
	SVT_Boolean = 6,
	SVT_String = 7,
	SVT_Table = 8,
	SVT_Table_End = 9,
}
