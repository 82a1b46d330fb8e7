/*
 * Message 1 carries three strings, an auth name, a user ID and a token, which Marshal writes and
 * UnMarshal reads in that fixed order.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class loginProtocol : Protocol
    {
        public const byte PID = 1;
        public string mAuthName;
        /// <summary>
        /// The user ID travels as a string here, unlike the 64-bit user IDs in the role notices.
        /// </summary>
        public string mUserID;
        public string mToken;
        public loginProtocol(string authName, string userID, string token)
            : base(PID)
        {
            mAuthName = authName;
            mUserID = userID;
            mToken = token;
        }

        /// <summary>
        /// Sets all three fields to empty strings, which is the state of the shared loginProto
        /// until something overwrites it.
        /// </summary>
        public loginProtocol()
            : base(PID)
        {
            mAuthName = string.Empty;
            mUserID = string.Empty;
            mToken = string.Empty;
        }

        public static loginProtocol loginProto = new loginProtocol();

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mAuthName);
            stream.PushValue (mUserID);
            stream.PushValue (mToken);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mAuthName);
            stream.PopValue (ref mUserID);
            stream.PopValue (ref mToken);
        }

        public override Protocol Clone()
        {
            return loginProto;
        }
    }
}
