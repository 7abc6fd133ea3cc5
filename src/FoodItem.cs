/*
 * Animates a food piece dropped into the scene. It sinks with a side-to-side sway and a slow spin
 * until it reaches the game scene's bottomItemsY, then rests. After 15 s at rest it fades out over
 * 1 s; on fade completion it removes itself from the scene's foodList and is destroyed. While
 * state is STATE_EATING, Update neither moves it nor advances the rest timer.
 */
using UnityEngine;
using System;
using util;

public class FoodItem : MonoBehaviour
{
    public static readonly int STATE_DROP = 1;
    public static readonly int STATE_REST = 2;
    public static readonly int STATE_EATING = 3;
    public static readonly int STATE_DELETE = 4;
    public static readonly int STATE_INVALID = -1;

    private float delta = 0.009f;
    private float foodSpeed = 0.005f;
    private Vector3 vecPos = new Vector3();

    private float xDelta, yDelta, zDelta;
    private float timerDelate;

    /// <summary>
    /// Set when the food reaches the bottom. Because it is public, setting it from outside also
    /// freezes movement and starts the delete countdown.
    /// </summary>
    public bool stopMove { get; set; }
    public int state { get; set; }

    private readonly float TIME_FOOD_DELETE = 15;
    private Vector2 vec;
    private Vector3 vecRotate = new Vector3();

    void Start()
    {
        state = STATE_INVALID;
        vec = new Vector2(0, Camera.main.GetComponent<GameScene>().bottomItemsY);
        
        // Integer Random.Range excludes 4, so foodSpeed is 0.002 or 0.003.
        foodSpeed = UnityEngine.Random.Range(2, 4) / 1000f;
        state = STATE_DROP;
    }

    void Update()
    {
        if (state != STATE_EATING)
        {
            MoveFood();
            if (stopMove)
            {
                // The <= guard stops counting once past 15 s, so the fade and STATE_DELETE fire
                // only once. For example, at 14.99 + 0.02 the fade starts, and later frames skip
                // this block.
                if (timerDelate <= TIME_FOOD_DELETE)
                {
                    timerDelate += Time.deltaTime;
                    if (timerDelate >= TIME_FOOD_DELETE)
                    {
                        iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0f, "time", 1f, "oncomplete", "OnFadeToComplete"));
                        state = STATE_DELETE;
                    }
                }
            }
        }
    }

    public void OnFadeToComplete()
    {
        Camera.main.GetComponent<GameScene>().foodList.Remove(this.gameObject);
        Destroy(this.gameObject);
    }

    private void MoveFood()
    {
        if (!stopMove)
        {
            if (xDelta > delta)
            {
                xDelta -= 0.0003f;
                delta = -0.009f;
                // Picks a new depth drift of ±0.005 only when a step crosses the new target, which
                // happens as the sway reaches its far end.
                if (xDelta < delta)
                {
                    zDelta = UnityEngine.Random.Range(-0.005f, 0.005f);
                }
            }
            else if (xDelta < delta)
            {
                xDelta += 0.0003f;
                delta = 0.009f;
                if (xDelta > delta)
                {
                    zDelta = UnityEngine.Random.Range(-0.005f, 0.005f);
                }
            }

            // yDelta keeps decreasing, so the fall speeds up. Movement stops on the first frame
            // whose y is at or below bottomItemsY, which may be slightly below it.
            yDelta -= foodSpeed * Time.deltaTime;
            vecPos.Set(this.transform.position.x + xDelta, this.transform.position.y + yDelta, this.transform.position.z + zDelta);
            this.transform.position = vecPos;

            if (this.gameObject.transform.position.y <= vec.y)
            {
                stopMove = true;
                state = STATE_REST;
            }

            // vecRotate.z accumulates, so the rotation applied per frame grows while the food
            // falls.
            vecRotate.Set(0, 0, vecRotate.z + Time.deltaTime / UnityEngine.Random.Range(1.5f, 2.5f));
            transform.Rotate(vecRotate);
        }
    }
}
