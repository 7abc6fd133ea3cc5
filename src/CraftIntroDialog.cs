using UnityEngine;
using manager;

/// <summary>
/// Dialog subclass that adds nothing beyond the base dialog.
/// </summary>
public class CraftIntroDialog : Dialog {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
