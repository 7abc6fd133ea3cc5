/*
 * Handles the end of a breed-lab roulette segment opening: it removes the last configCount parent
 * segments, setting each to zero alpha before destroying it, advances respinIndex while it is
 * below the last respinBoostPercents index, and restarts tweening.
 */
using UnityEngine;
using controller;

public class RoulettEggController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnSegmentOpeningComplete()
	{
		BreedLabDialog dialogScript = Camera.main.GetComponent<GameScene>().breedLabScript;
		dialogScript.isSpinning = false;
		for (var j = 0; j < dialogScript.configCount; j++)
		{
			dialogScript.parentSegments[dialogScript.parentSegments.Count - 1].GetComponent<UISprite>().color = new Color32(85, 171, 21, 0);
			Destroy(dialogScript.parentSegments[dialogScript.parentSegments.Count - 1]);
			dialogScript.parentSegments.RemoveAt(dialogScript.parentSegments.Count - 1);
		}
		if (dialogScript.respinIndex < dialogScript.respinBoostPercents.Length - 1)
		{
			dialogScript.respinIndex++;
		}
		dialogScript.startTweening = true;
	}
}
