/// <summary>
/// Type tags written before values that luahelper.luaPopData reads back, so they carry the same
/// byte values as StreamValueType.
/// </summary>
public enum VType
{
	NUMBER = StreamValueType.SVT_Double,
	STRING = StreamValueType.SVT_String,
}
