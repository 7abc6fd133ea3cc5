/*
 * Help dialog; after the base Show runs, it registers a close-button handler that hides the
 * dialog.
 */
using UnityEngine;
using DG.Tweening;
using data;
using manager;
using loader;
using util;

public class HelpDialog : Dialog
{

	public UIButton closeBtn;

	public HelpDialog () {
    }
	
	public override void Show()
	{
		base.Show ();

		EventDelegate.Add (this.closeBtn.onClick,new EventDelegate.Callback(()=>{Hide ();}));
	}
	
}
