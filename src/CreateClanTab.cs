using UnityEngine;

/// <summary>
/// Component with empty lifecycle methods and no behaviour.
/// </summary>
public class CreateClanTab : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
