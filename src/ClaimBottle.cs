/*
 * Shows an elixir bottle assembled from three sprites chosen by the elixir's group. For elixirs in
 * group 1, it shifts the middle sprite's hue back and forth every frame. Init must be called
 * before Update does anything useful, because until then elixirData is null and the resulting
 * exception is caught and logged each frame.
 */
using data;
using UnityEngine;
using util;


public class ClaimBottle : MonoBehaviour {

    public UISprite elixirBg;
    public UISprite elixirBgMiddle;
    public UISprite elixirBF;
    private static readonly string specialElixirName = "specialElixir-"; 
    bool IsImageOnPlace = false;
     
    GameScene gameScene;
    private int elixirId;
    /// <summary>
    /// Hue step applied per frame while glowing.
    /// </summary>
    public static readonly float glowDif = 0.005f;

    /// <summary>
    /// Total hue swing, centred on baseHue.
    /// </summary>
    public static readonly float glowRange = 0.1f;

    public HSBColor color;
    public float dif;
    public float baseHue;

    private float curHue;
    private bool up;

    private ElixirData elixirData;

    // Use this for initialization
    void Start () {

        gameScene = Camera.main.GetComponent<GameScene>();

    }

    public void Init(int elixirId) {
        this.elixirId = elixirId;
        elixirData = Util.GetElixirDataById(this.elixirId);
        elixirBg.spriteName = StringsConstants.elixir_bg_name + elixirData.groupId;
        elixirBF.spriteName = StringsConstants.elixir_fg_name + elixirData.groupId;
        elixirBgMiddle.spriteName = StringsConstants.elixir_color_name + elixirData.groupId;
        elixirBgMiddle.color = Util.GetElixirColor(elixirData.id);

        color = new HSBColor(Util.GetElixirColor(elixirData.id));
        elixirBgMiddle.color = color.ToColor();
        this.baseHue = this.curHue = color.h;
        dif = glowDif;
        up = true;
    }

    /// <summary>
    /// curHue is the unwrapped position used to turn the sweep around, while color.h stays inside
    /// 0..1. With baseHue 0.5, the hue climbs by 0.005 until curHue reaches about 0.55, then falls
    /// until it reaches about 0.45, and repeats.
    /// </summary>
    public void AddHue() {
        if (up) {
            color.h += dif;
            curHue += dif;
            if (curHue >= baseHue + glowRange / 2) {
                up = false;
            }
            // Wraps past the top of the hue circle: 1.003 becomes 0.003.
            if (color.h > 1) {
                color.h--;
            }
        }
        else {
            color.h -= dif;
            curHue -= dif;
            if (curHue <= baseHue - glowRange / 2) {
                up = true;
            }
            if (color.h < 0) {
                color.h++;
            }
        }
        
    }

    public void GlowMiddleSprite() {
        AddHue();
        elixirBgMiddle.color = color.ToColor();

    }

    /// <summary>
    /// Completion callback that opens the claim dialog for this bottle's elixir.
    /// </summary>
    public void OnElixirComplete(){
        IsImageOnPlace = true;
        gameScene = Camera.main.GetComponent<GameScene>();
        gameScene.ShowElixirClaimDialog(this.elixirId);
    }

    public void OnElixirMoveToButtonComplete(){
        Destroy(gameObject);
    }
    
    public void DestroyGameObject(){
        Destroy(gameObject);
        IsImageOnPlace = false;
    }

    void Update() {

        try {
            if (elixirData.groupId == 1) {
                GlowMiddleSprite();
            }
        } catch (System.Exception e) {
            Debug.LogException(e);
        }
    }
}
