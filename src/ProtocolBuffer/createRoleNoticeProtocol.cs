/*
 * Message 4 holds a 64-bit user ID and an unsigned group ID. Marshal writes them in that order and
 * UnMarshal must read them in the same order, because the stream carries no field names.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class createRoleNoticeProtocol : Protocol
    {
        public const byte PID = 4;
        public long mUserID;
        public uint mGroupID;
        public createRoleNoticeProtocol(long userID = 0, uint groupID = 0)
            : base(PID)
        {
            mUserID = userID;
            mGroupID = groupID;
        }

        public static createRoleNoticeProtocol createRoleNotice = new createRoleNoticeProtocol(0, 0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mUserID);
            stream.PushValue (mGroupID);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mUserID);
            stream.PopValue (ref mGroupID);
        }

        public override Protocol Clone()
        {
            // Returns the shared static instance rather than a copy, so fields decoded by one
            // caller are seen by all.
            return createRoleNotice;
        }
    }
}
