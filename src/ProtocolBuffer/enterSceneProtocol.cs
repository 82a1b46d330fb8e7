/*
 * Message 10 carries a single unsigned index, written by Marshal and read back by UnMarshal.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class enterSceneProtocol : Protocol
    {
        public const byte PID = 10;
        public uint mIndex;
        public enterSceneProtocol(uint index = 0)
            : base(PID)
        {
            mIndex = index;
        }

        public static enterSceneProtocol enterScene = new enterSceneProtocol(0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mIndex);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mIndex);
        }

        public override Protocol Clone()
        {
            // Returns the one shared static instance, so every caller receives and fills the same
            // object.
            return enterScene;
        }
    }
}
