/*
 * Holds one movement waypoint: a ground-plane target, a speed, and either a battle flag or a
 * numeric move state.
 */
using UnityEngine;

public class PathNode {
	public Vector3 mTarget; // 移动目的点
	public bool mInBattle; // 是否参与战斗
	public float mSpeed; // 移动速度
	public int moveState; // 移动状态位

	// 构造方法
	public PathNode(float posX, float posY, bool inBattle, float speed) {
		// posY becomes the z coordinate, and height is always 0.
		this.mTarget = new Vector3 (posX, 0, posY);
		this.mInBattle = inBattle;
		this.mSpeed = speed;
		this.moveState = 0;
	}

	public PathNode(float posX, float posY, int state, float speed) {
		this.mTarget = new Vector3 (posX, 0, posY);
		this.mInBattle = false;
		this.mSpeed = speed;
		this.moveState = state;
	}
}
