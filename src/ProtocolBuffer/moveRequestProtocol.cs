/*
 * Message 15 carries a requested position as two unsigned 16-bit values, X then Y, with no entity
 * ID.
 */
using System;
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class moveRequestProtocol : Protocol
    {
        public const byte PID = 15;
        public UInt16 mPosX;
        public UInt16 mPosY;
        public moveRequestProtocol(UInt16 posX = 0, UInt16 posY = 0)
            : base(PID)
        {
            mPosX = posX;
            mPosY = posY;
        }

        public static moveRequestProtocol moveRequest = new moveRequestProtocol(0, 0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mPosX);
            stream.PushValue (mPosY);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mPosX);
            stream.PopValue (ref mPosY);
        }

        public override Protocol Clone()
        {
            // Returns the shared static instance, so a decoded request lives in one object shared
            // by all callers.
            return moveRequest;
        }
    }
}
