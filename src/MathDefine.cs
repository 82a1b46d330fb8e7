/// <summary>
/// Shared constants; actorState values are written to the Animator's state parameter.
/// </summary>
public class MathDefine
{
	public enum actorState
	{
		ACTOR_STATE_NORMAL = 1,
		ACTOR_STATE_MOVE = 2,
	}
}
