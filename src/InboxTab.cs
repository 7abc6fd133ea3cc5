/*
 * Holds inspector references for an inbox grid, item prefab and UI camera; Start and Update are
 * empty.
 */
using UnityEngine;
using data;
using manager;
using util;

public class InboxTab : MonoBehaviour
{
    public GameObject gridView;
    public GameObject inboxItemPrefab;
    private UIGrid uiGrid;
    private InboxItem inboxItem;

    public Camera uiCamera;

    private void Start()
    {
    }

    private void Update()
    {

    }
}
