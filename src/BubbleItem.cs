/*
 * Moves a decorative bubble that spawns at a random point near the bottom, x in [-4.5, 4.5] and y
 * in [-2, -1.8], with a random scale and speed. Each frame it sways sideways while rising ever
 * faster, and it destroys itself once above y = 7.
 */
using UnityEngine;

public class BubbleItem : MonoBehaviour
{
    public static readonly int STATE_DROP = 1;
    public static readonly int STATE_REST = 2;
    public static readonly int STATE_EATING = 3;
    public static readonly int STATE_DELETE = 4;
    public static readonly int STATE_INVALID = -1;

    private float delta = 0.009f;
    private float bubbleSpeed = 0.005f;
    private Vector2 vecPos = new Vector2();

    private float xDelta, yDelta;
    private float timerDelate;

    public int state { get; set; }

    private readonly float TIME_FOOD_DELETE = 20;
    private Vector2 startVec;

    void Start()
    {
        this.gameObject.transform.position = new Vector2(50, 1);
        // Integer Random.Range excludes the upper bound, so the speed is either 0.002 or 0.003.
        bubbleSpeed = Random.Range(2, 4) / 1000f;
        startVec = new Vector2(Random.Range(-4.5f, 4.5f), Random.Range(-2f, -1.8f));
        gameObject.transform.position = startVec;
        float scaleRandomValue = Random.Range(0.1f, 0.13f);
        gameObject.transform.localScale = new Vector2(scaleRandomValue, scaleRandomValue);
    }

    void Update()
    {
        MoveBubble();
    }

    private void MoveBubble()
    {
        // The sideways offset steps by 0.0003 per frame toward a target of ±0.009, and the target
        // flips sign once passed. Starting at 0 with a target of 0.009, xDelta grows until it
        // exceeds 0.009, then shrinks until below -0.009, and so on.
        if (xDelta > delta)
        {
            xDelta -= 0.0003f;
            delta = -0.009f;
        }
        else if (xDelta < delta)
        {
            xDelta += 0.0003f;
            delta = 0.009f;
        }

        // yDelta accumulates and is added to the current position, so the rise per frame keeps
        // growing.
        yDelta += bubbleSpeed * Time.deltaTime;
        vecPos.Set(gameObject.transform.position.x + xDelta, gameObject.transform.position.y + yDelta);
        gameObject.transform.position = vecPos;

        if (gameObject.transform.position.y > 7.0f)
        {
            Destroy(gameObject);
        }
    }
}
