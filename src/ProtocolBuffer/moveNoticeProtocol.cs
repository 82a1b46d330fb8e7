/*
 * Message 19 reports an entity's move. It holds a 64-bit entity ID, a one-byte move state and two
 * 16-bit positions, written and read in that order.
 */
using System;
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class moveNoticeProtocol : Protocol
    {
        public const byte PID = 19;
        public Int64 mEntityID;
        public byte mMoveState;
        /// <summary>
        /// Positions are unsigned 16-bit, so each coordinate lies in the range 0 to 65535.
        /// </summary>
        public UInt16 mPosX;
        public UInt16 mPosY;
        /// <summary>
        /// The constructor takes no entity ID: it starts at 0 and is set only by assigning
        /// mEntityID or by UnMarshal.
        /// </summary>
        public moveNoticeProtocol(byte moveState = 0, UInt16 posX = 0, UInt16 posY = 0)
            : base(PID)
        {
            mEntityID = 0;
            mMoveState = moveState;
            mPosX = posX;
            mPosY = posY;
        }

        public static moveNoticeProtocol moveNotice = new moveNoticeProtocol(0, 0, 0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mEntityID);
            stream.PushValue (mMoveState);
            stream.PushValue (mPosX);
            stream.PushValue (mPosY);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mEntityID);
            stream.PopValue (ref mMoveState);
            stream.PopValue (ref mPosX);
            stream.PopValue (ref mPosY);
        }

        public override Protocol Clone()
        {
            return moveNotice;
        }
    }
}
