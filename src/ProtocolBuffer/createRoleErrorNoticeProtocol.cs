/*
 * Carries one unsigned error code as message 41: Marshal writes it to a ByteArray and UnMarshal
 * reads it back into mErrorCode.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class createRoleErrorNoticeProtocol : Protocol
    {
        public const byte PID = 41;
        public uint mErrorCode;
        public createRoleErrorNoticeProtocol(uint errorCode = 0)
            : base(PID)
        {
            mErrorCode = errorCode;
        }

        public static createRoleErrorNoticeProtocol createRoleErrorNotice = new createRoleErrorNoticeProtocol(0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mErrorCode);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mErrorCode);
        }

        public override Protocol Clone()
        {
            // Returns the one shared static instance, so every caller gets the same object and
            // each UnMarshal overwrites the last.
            return createRoleErrorNotice;
        }
    }
}
