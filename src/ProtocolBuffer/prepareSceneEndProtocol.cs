/*
 * Message 12 carries a flag and two float coordinates, written and read as bool, X, Y. The class
 * has no access modifier, so it is internal to its assembly, unlike the other messages.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    class prepareSceneEndProtocol : Protocol
    {
        public const byte PID = 12;
        /// <summary>
        /// The coordinates are written and read even when this flag is false.
        /// </summary>
        public bool mUsePos;
        public float mPosX;
        public float mPosY;
        public prepareSceneEndProtocol(bool usePos = false, float posX = 0, float posY = 0)
            : base(PID)
        {
            mUsePos = usePos;
            mPosX = posX;
            mPosY = posY;
        }

        public static prepareSceneEndProtocol prepareSceneEnd = new prepareSceneEndProtocol(false, 0, 0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mUsePos);
            stream.PushValue (mPosX);
            stream.PushValue (mPosY);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mUsePos);
            stream.PopValue (ref mPosX);
            stream.PopValue (ref mPosY);
        }

        public override Protocol Clone()
        {
            return prepareSceneEnd;
        }
    }
}
