/*
 * Pairs a name with a LuaCSFunction callback, holding both as public fields.
 */
using LuaInterface;
using ProtocolBuffer;

public class funclib
{
    public string mFuncName;
    public LuaCSFunction mFuncProc;

    public funclib(string funcName, LuaCSFunction funcProc)
    {
        mFuncName = funcName;
        mFuncProc = funcProc;
    }
}
