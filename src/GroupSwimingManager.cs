/*
 * Keeps one shared group of birds with a leader and, on each StartSwiming call, sends every member
 * toward a random point on the opposite side of the origin from the leader. If the group has fewer
 * than four members, it is disbanded instead. Example: a leader at x = 3 gets a target x between
 * -5 and -1.
 */
using System;
using System.Collections.Generic;
using creature;
using UnityEngine;
using util;
using logger;

public class GroupSwimingManager
{
	private static GroupSwimingManager instanse;

	private GroupSwimingManager() {}

	public BirdController groupLider { get; set; }
	public IList<BirdController> groupMembers { get; set; }
	public Timer groupTimer { get; set; }
	public int swimCnt { get; set; }
	GameScene gameScene;

	private float GROUP_SWIM_TIME = 20f;
	public static int SWIM_MAX_CNT = 4; 
	private int GROUP_FISHES_MAX_CNT = 8;
	private int GROUP_FISHES_MIN_CNT = 4;

	public static GroupSwimingManager GetInstanse() {
		if(instanse == null) {
			instanse = new GroupSwimingManager ();
		}
		return instanse;
	}

	public void StartSwiming () {
		swimCnt++;
		if (groupMembers.Count >= GROUP_FISHES_MIN_CNT) {
			float x, y;
			if (groupLider.getGameObject ().transform.position.x > 0) {
				x = UnityEngine.Random.Range (-5f, -1f);
			} else {
				x = UnityEngine.Random.Range (0f, 5f);
			}
			if (groupLider.getGameObject ().transform.position.y > 0) {
				y = UnityEngine.Random.Range (-2f, -0.5f);
			} else {
				y = UnityEngine.Random.Range (0.5f, 2f);
			}

			Vector2 point = new Vector2 (x, y);
			foreach (BirdController bc in groupMembers) {
				iTween.Stop (bc.getGameObject ());
				bc.getGameObject ().GetComponent<BirdAI> ().SetPositionSwim (point, "StartGroupSwiming", false);
				// Each member's target is jittered by up to one unit per axis from the previous
				// one, so the group spreads out along a short random chain instead of stacking on
				// one point.
				point = new Vector2 (point.x + UnityEngine.Random.Range (-1f, 1f), point.y + UnityEngine.Random.Range (-1f, 1f));
			}
		} else {
			groupMembers.Clear ();
			groupLider = null;
		}
	}
}
