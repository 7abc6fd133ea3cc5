/*
 * Holds a loading flag and label. onLoadingHide fires onHide once, then drops every subscriber.
 */
using UnityEngine;
using manager;
using util;

public class Loading : MonoBehaviour
{
    public bool isOpen = false;
    public UILabel loadingLabel { get; set; }

    private bool isInputsDisabled = true;

    public event Dialog.DialogAction onHide;

    public void onLoadingHide()
    {
        if (onHide != null)
        {
            onHide();
            onHide = null;
        }
    }

    void OnTouchDown()
    {
    }

}
