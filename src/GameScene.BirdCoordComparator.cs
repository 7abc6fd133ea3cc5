/*
 * Orders animations by world position: higher y sorts first, and at equal heights larger x sorts
 * first. If either argument is null, it returns -1.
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
  public class BirdCoordComparator : IComparer<BaseAnimation>
  {

    public int Compare(BaseAnimation r, BaseAnimation l)
    {
      	if(r == null || l == null) {
		  return -1;
		}
    	float rY = r.gameObject.transform.position.y;
    	float lY = l.gameObject.transform.position.y;

      			float rX = r.gameObject.transform.position.x;
    	float lX = l.gameObject.transform.position.x;
		// Equal heights fall back to x; only objects at the same place compare equal.
		if (rY == lY)
	      	return rX < lX ? 1 : (rX > lX ? -1 : 0);

		// Example: r at y 1 and l at y 2 gives 1, so r sorts after l.
		if (rY < lY)
			return 1;
		else
			return -1; 
    }
  }

}
