/*
 * Shows a claimed elixir with its sprites, tint and name, and on Hide flies the claim bottle from
 * the world to the craft button in the UI. InitElixirClaim picks the sprites from the elixir's
 * group id and the texts from its id. SetSpecialElixirImage swaps in a dedicated sprite for three
 * ids. Hide calls base.Hide, starts the bottle animation and hides the elixir craft dialog if
 * there is one. curClaimBottle must be set before Hide, since MoveElixirToButton moves it.
 */
using UnityEngine;
using System.Collections;
using data;
using manager;
using util;
using com.zenvelin.photon.ExitGames.Client.Photon;

public class ElixirClaimDialog : Dialog
{
	
	public UISprite elixirBg; //refers background image of elixir
	public UISprite elixirBgMiddle; //refers middle background image of elixir
	public UISprite elixirBF; //refers foreground image of elixir
	
	public UILabel title;
	public UILabel mainTitle;
	private GameScene gameScene;
	
	public ClaimBottle curClaimBottle;
	private float delay;
	/// <summary>
	/// Prefix for the dedicated sprites; id 10 gives "specialElixir-10".
	/// </summary>
	private static readonly string specialElixirName = "specialElixir-";
	public UISprite specialElixirImage;
	public UISprite shineBg;
	private int lightningId = 20;
	private int fireId = 10;
	private int frozenId = 9;
	
	void Start ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
	}
	
	public void InitElixirClaim (int elixirId)
	{
		
		gameScene = Camera.main.GetComponent<GameScene> ();
				
		// Random.Range with float arguments picks a value from 0.11 to 0.51, both ends included.
		delay = Random.Range (0.11f, 0.51f);

		ElixirData elixirData = Util.GetElixirDataById (elixirId);
		
		// The three layer sprites take the group id as suffix, while the tint and the names are
		// looked up by elixir id.
		elixirBg.spriteName = StringsConstants.elixir_bg_name + elixirData.groupId;
		elixirBF.spriteName = StringsConstants.elixir_fg_name + elixirData.groupId;
		elixirBgMiddle.spriteName = StringsConstants.elixir_color_name + elixirData.groupId;
		elixirBgMiddle.color = Util.GetElixirColor(elixirData.id);

		title.text = string.Format (StringsConstants.CONGRATS_ELXIR, Util.GetElixirNameById (elixirData.id));
		mainTitle.text = Util.GetElixirNameById (elixirData.id);
		shineBg.gameObject.SetActive (false);
	}
	
	public void SetSpecialElixirImage (ElixirData elixirData)
	{
		// Only ids 9, 10 and 20 hide the layered background and show the dedicated sprite; any
		// other id shows the background again.
		if (elixirData.id == frozenId || elixirData.id == lightningId || elixirData.id == fireId) {
			elixirBg.gameObject.SetActive (false);
			specialElixirImage.gameObject.SetActive (true);
			specialElixirImage.spriteName = specialElixirName + elixirData.id.ToString ();
		} else {
			elixirBg.gameObject.SetActive (true);
			specialElixirImage.gameObject.SetActive (false);
		}
	}
	
	public void MoveElixirToButton ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		
		// The craft button's x is divided by 2.8 and its y by 2 before the UI camera turns the
		// point into screen space and it is projected onto the z = 0 plane.
		float x = gameScene.craftButton.gameObject.transform.position.x / 2.8f;
		float y = gameScene.craftButton.gameObject.transform.position.y / 2f;
		float z = gameScene.craftButton.gameObject.transform.position.z;
		
		Vector2 targetBtnPosition = InputController.GetInstance ().uiCamera.WorldToScreenPoint (new Vector3 (x, y, z));
		
		targetBtnPosition = Util.GetWorldPositionOnPlane (targetBtnPosition, 0);
		
		// The bottle's position goes from main-camera screen space into UI-camera world space, so
		// the move starts where the bottle is seen.
		Vector2 oldPositionPoint = Camera.main.WorldToScreenPoint (curClaimBottle.transform.position);
		
		oldPositionPoint = InputController.GetInstance ().uiCamera.ScreenToWorldPoint (oldPositionPoint);
		
		curClaimBottle.transform.position = oldPositionPoint;
		
		Vector3 oldScale = curClaimBottle.transform.localScale;
		
		Hashtable tweenHash = new Hashtable ();
		tweenHash.Add ("oncomplete", "OnElixirMoveToButtonComplete");
		tweenHash.Add ("easetype", iTween.EaseType.easeOutSine);
		// The completion callback is sent to the bottle's own object, not to this dialog.
		tweenHash.Add ("onCompleteTarget", curClaimBottle.gameObject);
		tweenHash.Add ("time", 1);
		tweenHash.Add ("x", targetBtnPosition.x);
		tweenHash.Add ("y", targetBtnPosition.y);
		
		// The scale shrinks to a third over 1 s while the move runs alongside it.
		iTween.ScaleTo (curClaimBottle.gameObject, iTween.Hash ("scale", oldScale / 3, "time", 1, "oncomplete", "OnFirstTweenComplete"));
		iTween.MoveTo (curClaimBottle.gameObject, tweenHash); 
	}
	
	public override void Show ()
	{
		base.Show ();
	}
	
	public override void Hide ()
	{
		// base.Hide runs before the move, so the dialog is already shrunk and inactive while the
		// bottle animates.
		base.Hide ();
		
		MoveElixirToButton ();
		
		if (gameScene.elixirCraftDialog != null) {
			gameScene.elixirCraftDialog.Hide ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	    
	}
}
