/*
 * Message 8 describes a role: its name, a 64-bit ID, line and scene IDs, sex, fraction, nine
 * equipment strings, level, wing and precious strings. Marshal writes all eighteen fields and
 * UnMarshal reads them in exactly the same order. Adding, removing or moving a field therefore
 * means changing both methods together, or every field after it is read from the wrong bytes.
 */
using System;
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class roleInfoNoticeProtocol : Protocol
    {
        public const byte PID = 8;
        public string mRoleName;
        /// <summary>
        /// The role ID is 64-bit on the wire even though the constructor accepts it as uint.
        /// </summary>
        public Int64 mRoleID;
        public uint mLineID;
        public uint mSceneID;
        
        public uint mSex;
        public uint mFraction;
        
        /// <summary>
        /// Nine equipment slots, each sent as one string in slot order 1 to 9.
        /// </summary>
        public string mEquip1;
        public string mEquip2;
        public string mEquip3;
        public string mEquip4;
        public string mEquip5;
        public string mEquip6;
        public string mEquip7;
        public string mEquip8;
        public string mEquip9;
        
        public uint mLevel;
        public string mWing;
        public string mPrecious;
        
        /// <summary>
        /// The constructor sets only the name and three IDs. The equipment, wing and precious
        /// strings stay null, and sex, fraction and level stay 0, until they are assigned or
        /// UnMarshal fills them. vRoleID is a uint widened into the 64-bit field, so this
        /// constructor cannot give an ID above 4294967295.
        /// </summary>
        public roleInfoNoticeProtocol(string rRoleName = "", uint vRoleID = 0, uint vLineID = 0, uint vSceneID = 0)
            : base(PID)
        {
            mRoleName = rRoleName;
            mRoleID = vRoleID;
            mLineID = vLineID;
            mSceneID = vSceneID;
        }

        /// <summary>
        /// The shared instance that Clone returns; every decoded role notice lands in this one
        /// object.
        /// </summary>
        public static roleInfoNoticeProtocol roleInfoNotice = new roleInfoNoticeProtocol(string.Empty, 0, 0, 0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mRoleName);
            stream.PushValue (mRoleID);
            stream.PushValue (mLineID);
            stream.PushValue (mSceneID);
            
            stream.PushValue (mSex);
            stream.PushValue (mFraction);
            
            stream.PushValue (mEquip1);
            stream.PushValue (mEquip2);
            stream.PushValue (mEquip3);
            stream.PushValue (mEquip4);
            stream.PushValue (mEquip5);
            stream.PushValue (mEquip6);
            stream.PushValue (mEquip7);
            stream.PushValue (mEquip8);
            stream.PushValue (mEquip9);
            
            stream.PushValue (mLevel);
            stream.PushValue (mWing);
            stream.PushValue (mPrecious);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mRoleName);
            stream.PopValue (ref mRoleID);
            stream.PopValue (ref mLineID);
            stream.PopValue (ref mSceneID);
            
            stream.PopValue (ref mSex);
            stream.PopValue (ref mFraction);
            
            stream.PopValue (ref mEquip1);
            stream.PopValue (ref mEquip2);
            stream.PopValue (ref mEquip3);
            stream.PopValue (ref mEquip4);
            stream.PopValue (ref mEquip5);
            stream.PopValue (ref mEquip6);
            stream.PopValue (ref mEquip7);
            stream.PopValue (ref mEquip8);
            stream.PopValue (ref mEquip9);
            
            stream.PopValue (ref mLevel);
            stream.PopValue (ref mWing);
            stream.PopValue (ref mPrecious);
        }

        public override Protocol Clone()
        {
            return roleInfoNotice;
        }
    }
}
