/*
 * Message 11 carries a scene name, a resource name and an unsigned scene ID. Marshal writes the
 * two strings before the ID and UnMarshal reads them in the same order.
 */
using ProtocolBuffer;

namespace ProtocolBuffer
{
    public class prepareSceneProtocol : Protocol
    {
        public const byte PID = 11;
        public string mSceneName;
        public string mResName;
        public uint mSceneID;
        /// <summary>
        /// The defaults give empty names and ID 0, which match the shared prepareScene instance
        /// that Clone returns.
        /// </summary>
        public prepareSceneProtocol(string rSceneName = "", string rResName = "", uint sceneID = 0)
            : base(PID)
        {
            mSceneName = rSceneName;
            mResName = rResName;
            mSceneID = sceneID;
        }

        public static prepareSceneProtocol prepareScene = new prepareSceneProtocol(string.Empty, string.Empty, 0);

        public override void Marshal(ByteArray stream)
        {
            stream.PushValue (mSceneName);
            stream.PushValue (mResName);
            stream.PushValue (mSceneID);
        }

        public override void UnMarshal(ByteArray stream)
        {
            stream.PopValue (ref mSceneName);
            stream.PopValue (ref mResName);
            stream.PopValue (ref mSceneID);
        }

        public override Protocol Clone()
        {
            return prepareScene;
        }
    }
}
