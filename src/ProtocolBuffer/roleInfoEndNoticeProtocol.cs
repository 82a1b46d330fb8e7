/*
 * Message 9 has the same layout as message 4: a 64-bit user ID followed by an unsigned group ID.
 * Marshal and UnMarshal keep that order.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class roleInfoEndNoticeProtocol : Protocol
    {
        public const byte PID = 9;
        public long mUserID;
        public uint mGroupID;
        public roleInfoEndNoticeProtocol(long userID = 0, uint groupID = 0)
            : base(PID)
        {
            mUserID = userID;
            mGroupID = groupID;
        }

        public static roleInfoEndNoticeProtocol roleInfoEndNotice = new roleInfoEndNoticeProtocol(0, 0);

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
            // Returns the shared static instance, so all callers receive and overwrite the same
            // object.
            return roleInfoEndNotice;
        }
    }
}
