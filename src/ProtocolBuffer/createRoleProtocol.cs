/*
 * Message 5 carries a role name, line ID, sex and fraction value. Marshal writes the name first
 * and then the three unsigned values, and UnMarshal reads them back in that order.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class createRoleProtocol : Protocol
    {
        public const byte PID = 5;
        public string mRoleName;
        public uint mLineID;
        public uint mSex;
        public uint mFraction;
        /// <summary>
        /// The constructor takes the line ID before the name, but the wire order is set only by
        /// Marshal and UnMarshal.
        /// </summary>
        public createRoleProtocol(uint lineID = 0, string roleName = "", uint sex = 0, uint fraction = 0)
            : base(PID)
        {
            mLineID = lineID;
            mRoleName = roleName;
            mSex = sex;
            mFraction = fraction;
        }

        /// <summary>
        /// The shared instance that Clone returns.
        /// </summary>
        public static createRoleProtocol createRoleProto = new createRoleProtocol(0, string.Empty, 0, 0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mRoleName);
            stream.PushValue (mLineID);
            stream.PushValue (mSex);
            stream.PushValue (mFraction);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mRoleName);
            stream.PopValue (ref mLineID);
            stream.PopValue (ref mSex);
            stream.PopValue (ref mFraction);
        }

        public override Protocol Clone()
        {
            return createRoleProto;
        }
    }
}
