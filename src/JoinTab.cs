using UnityEngine;
using data;
using manager;
using util;

/// <summary>
/// Holds grid and prefab references only; it has no behaviour of its own.
/// </summary>
public class JoinTab : MonoBehaviour {
    
    public GameObject gridView;
    public GameObject clanItemPrefab;
    private UIGrid uiGrid;
    private ClanItem clanItem;
    public Camera uiCamera;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
