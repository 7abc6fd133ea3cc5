/*
 * Declares the scene's interaction modes and a comparer that orders animations for drawing. The
 * comparer uses renderer sortingOrder when both renderers exist and differ, with the lower order
 * first. Otherwise it uses y, higher first, measuring objects that are not birds from their bottom
 * edge.
 */
using System.Collections.Generic;
using UnityEngine;
using adapter;
using animation;
using item;
using creature;

using util;
using loader;

public partial class GameScene : GlobalScene
{
  public enum GameMode
  {
    game_mode_interaction,
    game_mode_edit_bird,
    game_mode_edit_item,
    game_mode_clean_cage,
    game_mode_invalid_state,
    /// <summary>
    /// The last three names are aliases with the same value as game_mode_interaction, so a
    /// comparison against any of them matches that mode.
    /// </summary>
    game_mode_feeding, game_mode_main_menu = game_mode_interaction, game_mode_free = game_mode_interaction, game_mode_normal = game_mode_interaction
  }

  public class CoordComparator : IComparer<BaseAnimation>
  {

		/// <summary>
		/// These scratch fields are overwritten on every Compare call and carry no state between
		/// comparisons.
		/// </summary>
		private Renderer rRenderer;
		private Renderer lRenderer;

    public int Compare(BaseAnimation r, BaseAnimation l)
    {
      	if(r == null || l == null) {
		  return -1;
		}
    	var rY = r.gameObject.transform.position.y;
    	var lY = l.gameObject.transform.position.y;

      //Correct Y position from objects bottom
      if (!(r is BirdController))
        rY -= r.getHeight() / 2;

      if (!(l is BirdController))
        lY -= l.getHeight() / 2;

		rRenderer = r is ItemController ? (r as ItemController).spriteRenderer : r.GetComponent<Renderer>();
		lRenderer = l is ItemController ? (l as ItemController).spriteRenderer : l.GetComponent<Renderer>();

		if (rRenderer == null || lRenderer == null || rRenderer.sortingOrder == lRenderer.sortingOrder)
		{
			if (rY == lY)
				return 0;

			if (rY < lY)
				return 1;
			else
				return -1; 
		}
		else
		{
			if (rRenderer.sortingOrder > lRenderer.sortingOrder)
				return 1;
			else
				return -1; 
		}
    }
  }
}
