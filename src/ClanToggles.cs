/*
 * Swaps between a normal and a pressed sprite to show whether a clan toggle is selected.
 */
using UnityEngine;

public class ClanToggles : MonoBehaviour
{
	public GameObject normalSprite;
	public GameObject pressedSprite;
	public UILabel label;
	public void Select()
	{
		normalSprite.SetActive (false);
		pressedSprite.SetActive (true);
	}
	
	public void Deselect()
	{
		pressedSprite.SetActive (false);
		normalSprite.SetActive (true);
	}

}
