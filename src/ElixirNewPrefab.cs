/*
 * Picks an elixir sprite by group, for example group 2 gives "questionElixir2". It stores the ids
 * and draws a random delay between 0.11 and 0.51.
 */
using UnityEngine;

public class ElixirNewPrefab : MonoBehaviour {
	public static readonly string bgName = "questionElixir";
	public UISprite bg;
	public UISprite shineBg;
	public UISprite selector;
	public int groupId;
	public int id;
	float delay;

	public void SetSprite (int groupId, int id) {
		bg.spriteName = bgName + groupId;
		this.groupId = groupId;
		this.id = id;
		delay = Random.Range (0.11f, 0.51f);
	}

	// Update is called once per frame
	void Update () {
		
	}
}
