/*
 * Represents a dirt spot the player wipes away in clean-cage mode. InitDirt builds its sprite and
 * a box collider. Hovering the mouse over it fades it out over 0.5 s, and when the fade finishes
 * the game scene, found on the main camera, removes it.
 */
using UnityEngine;
using util;

public class DirtItem : MonoBehaviour
{
    private SpriteRenderer sRenderer;
    public Texture2D texture { get; set; }

    private GameScene gameScene;

    public DirtItem()
    {
    }

    void Start()
    {
        gameScene = Camera.main.GetComponent<GameScene>();
    }

    void OnMouseOver()
    {
        if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
        {
            RemoveFromScreen();
        }
    }

    public void RemoveFromScreen()
    {
        // The mode is checked again because RemoveFromScreen is public and can be called other
        // than from OnMouseOver.
        if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
        {
            iTween.FadeTo(this.gameObject, iTween.Hash("alpha", 0f, "oncomplete", "onActionCompleted", "time", 0.5f));
        }
    }

    void onActionCompleted()
    {
       gameScene.RemoveDirt(this.gameObject);
    }

    public void InitDirt(Texture2D texture)
    {
        this.sRenderer = gameObject.AddComponent<SpriteRenderer>();
        BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();

        // The collider is 1.5× the texture's pixel size, converted to world units by subtracting
        // the projected origin. Integer math applies, so a 41-pixel width becomes 61.
        Vector2 size = new Vector2(texture.width * 3 / 2, texture.height * 3 / 2);
        Vector2 start;
        start = new Vector2();
        start = Util.GetWorldPositionOnPlane(start, 0);
        size = Util.GetWorldPositionOnPlane(size, 0);
        size.Set(size.x - start.x, size.y - start.y);

        collider.size = size;

        // A sorting order of 10 draws the dirt above sprites with lower orders.
        this.sRenderer.sortingOrder = 10;
        this.texture = texture;
        this.sRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
    }
}
