/*
 * Shows one breeding-log entry. Init stores the log data, dresses the elixir badge from the
 * elixir's group id and colour, and loads either an egg or a bird animation into the child
 * texture. For group 1 elixirs the badge colour is kept as HSB, and Update pulses its hue every
 * frame through AddHue. A click on the toggle's button calls Select, which reports the item to
 * BreedLabDialog once until Deselect clears the flag.
 */
using UnityEngine;
using System;

public class BreedLogItem : MonoBehaviour
{
	/// <summary>
	/// Hue step per frame and total hue swing: with these values the hue moves 0.05 either side of
	/// its base, taking roughly ten frames per leg.
	/// </summary>
	public readonly static float glowDif = 0.005f;
	public readonly static float glowRange = 0.1f;

	bool isSelected;
	public UITexture child;
	public GameObject elixirObj;
	public UISprite elixirColorSprite;
	public UISprite elixirFg;
	public UISprite elixirBg;
	public UIToggle toggle;
	public animation.SpineAnimationController spineBird;
	public creature.SpineEggBird spineEgg;

	 Vector3 eggScale = new Vector3(1.5f, 1.5f, 1.5f);

	public BreedLogData logData;
	public data.ElixirData elixirData;
	public bool isEgg;

	public void Init(BreedLogData data, bool isEgg)
	{
		logData = data;
		this.isEgg = isEgg;
		// An elixir id of zero or below hides the badge and leaves elixirData null, which also
		// keeps Update from animating it.
		if (logData.elixirId <= 0) {
			elixirObj.SetActive (false);
		} else {
			elixirData = util.Util.GetElixirDataById (logData.elixirId);
			elixirBg.spriteName = StringsConstants.elixir_bg_name + elixirData.groupId;
			elixirFg.spriteName = StringsConstants.elixir_fg_name + elixirData.groupId;
			elixirColorSprite.spriteName = StringsConstants.elixir_color_name + elixirData.groupId;

			var color = util.Util.GetElixirColor (elixirData.id);
			elixirColorSprite.color = color;

			// Only group 1 elixirs pulse. curHue starts at the base hue and tracks the unwrapped
			// offset, so the bounce limits still hold when color.h wraps past 0 or 1.
			if (elixirData.groupId == 1) {
				this.color = new HSBColor (color);
				baseHue = curHue = this.color.h;
				dif = glowDif;
				up = true;
			}
		}

		LoadChild (isEgg);
	}

	// Use this for initialization
	void Start ()
	{
		EventDelegate.Add (toggle.GetComponent<UIButton> ().onClick, Select);
	}

	private BirdProperties curProp;
	// Update is called once per frame
	void Update ()
	{
		try
        {
            if (elixirData != null && elixirData.groupId == 1)
            {
                GlowMiddleSprite();
            }
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
	}

	public HSBColor color;
	public float dif;
	public float baseHue;
	private float curHue;
	bool up;

	public void AddHue()
	{
		// Example: with base hue 0.98 and rising steps of 0.005, color.h passes 1 and wraps to
		// about 0.005. curHue keeps counting up to 1.03, where up turns false and the hue starts
		// falling toward 0.93.
		if (up)
		{
			color.h += dif;
			curHue += dif;

			if (curHue >= baseHue + glowRange / 2f)
			{
				up = false;
			}

			if (color.h > 1)
			{
				color.h--;
			}
		}
		else
		{
			color.h -= dif;
			curHue -= dif;

			if (curHue <= baseHue - glowRange / 2f)
			{
				up = true;
			}

			if (color.h < 0)
			{
				color.h++;
			}
		}
	}

	public void GlowMiddleSprite()
	{
		AddHue();
		elixirColorSprite.color = color.ToColor();
	}

	public void Select()
	{
		// Repeat clicks while selected are ignored, so the dialog is notified only once per
		// selection.
		if (isSelected)
			return;

		isSelected = true;
		BreedLabDialog.instance.LogItemSelected(this);
	}

	public void Deselect()
	{
		isSelected = false;
	}

	public void LoadEgg(int eggType, UITexture texture)
	{
		try
		{
			spineEgg = new GameObject().AddComponent<creature.SpineEggBird>();
			spineEgg.InitSpineEgg(logData.childProp.eggType, logData.childProp.colors, logData.childProp.colorsPlpl);
			spineEgg.gameObject.layer = LayerMask.NameToLayer("UI");
			spineEgg.playerAnim.AnimationName = string.Empty;
			spineEgg.gameObject.transform.parent = texture.transform;

			var boxCollider = spineEgg.GetComponent<BoxCollider2D>();
			// Scales the egg so its collider height fills 70% of the texture height; for example,
			// texture 200 and collider 4 give a scale of 35. The position is the negated collider
			// offset times that scale, which centres the collider on the texture.
			var scale = (texture.height / boxCollider.size.y) * 0.7f;

			spineEgg.transform.localScale = new Vector2 (scale, scale);
			spineEgg.gameObject.transform.localPosition = -new Vector3(boxCollider.offset.x, boxCollider.offset.y)
				* Mathf.Abs(spineEgg.transform.localScale.x);
			spineEgg.gameObject.GetComponent<Renderer>().sortingOrder = 2;
		}
		catch (Exception ex)
		{
			Debug.Log(ex.Message + "\n" + ex.StackTrace);
			// When building the egg fails, the texture shows a placeholder image instead.
			manager.OptimalSpineManager.GetInstance().ShowNoImage(texture);
		}
	}

	void LoadChild (bool isEgg)
	{
		try {
			if (isEgg) {
				LoadEgg (logData.childProp.eggType,child);
			} else {
				
				manager.OptimalSpineManager.GetInstance().LoadOptimal(logData.birdsSpecie, logData.childProp, child, false, 1f);
			}
		} catch(Exception ex) {
			// The stack trace is logged and the exception is passed on to the caller of Init.
			Debug.Log (ex.StackTrace);
			throw ex;
		}
	}
}
