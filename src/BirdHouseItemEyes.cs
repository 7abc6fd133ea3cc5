/*
 * Shows an eye sprite that blinks on a bird house. InitEyes builds the sprite from a texture,
 * records its world size, and registers a timer with the game scene. The timer's completion
 * handler toggles the object, so it stays hidden for 0.1 s and visible for a random 1.5 to 3 s.
 * BirdHouseItem drives it through inHouse and the timer's reset, start and pause.
 */
using UnityEngine;
using util;
using System;

public class BirdHouseItemEyes : MonoBehaviour
{
    private GameScene gameScene;
    public SpriteRenderer sRenderer { get; set; }
    public Texture2D texture { get; set; }
    public Timer timer { get; set; }
    public bool inHouse { get; set; }
    
    public float width { get; set; }
    public float height { get; set; }
    public BirdHouseItemEyes()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Alternates visibility each time the timer completes. When shown, the object hides and the
    /// next interval is set to 0.1 s. When hidden, a random 1.5–3 s interval is picked before it
    /// shows, so the eyes stay open long and close briefly.
    /// </summary>
    private void TimerCompleteHandler()
    {        
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
            timer.seconds = 0.1f;
        }
        else
        {
            timer.seconds = UnityEngine.Random.Range(1.5f, 3f);
            this.gameObject.SetActive(true);
        }
    }

    public void InitEyes(Texture2D texture, GameScene gScene)
    {
        this.gameScene = gScene;
        this.sRenderer = this.gameObject.AddComponent<SpriteRenderer>();        
        this.timer = new Timer(2f, true, false);
        this.timer.completeTimerHandler += new TimerCompleteHandler(this.TimerCompleteHandler);
        this.gameScene.AddUpdateable(this.timer);
        this.texture = texture;
        this.sRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        // Size comes from the sprite bounds at 100 pixels per unit, so a 40×20 texture gives
        // 0.4×0.2 world units; BirdHouseItem uses these values to place the eyes.
        width = this.sRenderer.sprite.bounds.size.x;
        height = this.sRenderer.sprite.bounds.size.y;
    }        
}
