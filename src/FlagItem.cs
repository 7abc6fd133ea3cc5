/*
 * Init sets the button sprite to "flag-" plus the index, so 3 gives "flag-3".
 */
using UnityEngine;

public class FlagItem: MonoBehaviour {
	public UISprite image;
	public string imageId {
		get;
		set;
	}

	public void Init(int index)
	{
		imageId = index.ToString();
		GetComponent<UIButton>().normalSprite = "flag-" +  imageId;
	}

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
