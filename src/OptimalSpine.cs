/*
 * Builds a Spine animation at runtime from a folder: Init loads the atlas and texture material,
 * adds a SkeletonAnimation, and through InitColor and ResetPlayerData loads shop.json, then sizes
 * a box collider from the skeleton. InitColor tints the setup colour of each slot named colorN
 * from the Properties colours and adds glowing entries to glowDataList. Each frame, Update calls
 * GlowBird, which swings those slots' hue back and forth around their base and reapplies the setup
 * pose.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using System;

using Spine;
using Spine.Unity;

public class OptimalSpine : MonoBehaviour
{
    /// <summary>
    /// Hue step per frame; glowRange is the full swing, so hue moves about 0.05 either side of its
    /// base.
    /// </summary>
    public static readonly float glowDif = 0.005f;
    public static readonly float glowRange = 0.1f;
    /// <summary>
    /// A value type: a copy taken from the list must be written back after AddHue, as GlowBird
    /// does. The SlotData it holds is a shared reference.
    /// </summary>
    public struct GlowData
    {
        public SlotData data;
        public HSBColor color;

        public float dif;
        public float baseHue;
        /// <summary>
        /// Unwrapped hue used only for the turn-around test, while color.h wraps to stay within 0
        /// to 1.
        /// </summary>
        private float curHue;

        private bool up;

        public GlowData(SlotData glowData, HSBColor glowColor)
        {
            data = glowData;
            color = glowColor;

            baseHue = curHue = color.h;
            dif = glowDif;

            up = true;
        }

        /// <summary>
        /// E.g. with base 0.98, rising steps push color.h past 1 and wrap it to about 0.005, while
        /// curHue keeps climbing to about 1.03 and then turns the direction.
        /// </summary>
        public void AddHue()
        {
            if (up)
            {
                color.h = color.h + dif;
                curHue = curHue + dif;
                if (curHue >= baseHue + glowRange / 2)
                    up = false;

                if (color.h > 1)
                    color.h--;
            }
            else
            {
                color.h = color.h - dif;
                curHue = curHue - dif;
                if (curHue <= baseHue - glowRange / 2)
                    up = true;

                if (color.h < 0)
                    color.h++;
            }
        }
    }

    public AtlasAsset atlasData;
	public SkeletonDataAsset playerData;
	public SkeletonAnimation playerAnim;

	protected float secondsPerFrame = 0.04f; // we use 25 frames per second

    protected float frameTimeCounter = 0;

    protected bool isLogSent = false;

    public Transform birdTransform
    {
        get
        {
            return this.gameObject.transform;
        }
    }

    public Renderer birdSpriteRenderer
    {
        get
        {
            return this.gameObject.GetComponent<Renderer>();
        }
    }

    public bool isFlipped { get; set; }

    public BirdProperties Properties { get; set; }
	public bool IsTouchDown { get; set; }

	public string Specie{ get; set; }
	public IList<GlowData> glowDataList = new List<GlowData>();

    public virtual void OnTouchDown()
    {
        this.IsTouchDown = true;
    }

    public virtual void OnTouchUp()
    {
		this.IsTouchDown = false;
    }

    public virtual data.GlobalData GetData()
	{
		return null;
	}

	public virtual float getX()
	{
		return transform.position.x;
	}
	
	public virtual float getY()
	{
		return transform.position.y;
	}

    /// <summary>
    /// Trimmed height left over from packing, scaled by local y scale, e.g. original 100, offset 10
    /// and packed 80 give 10 times scale.
    /// </summary>
    public float getDeltaY(texturePacker.AtlasRegion region)
    {
        return (region.originalWH.y - region.offset.y - region.packedWH.y) * transform.localScale.y;
    }

    public virtual void Start()
	{
        if(birdSpriteRenderer != null)
           birdSpriteRenderer.sortingOrder = 5;

        Vector3 vec = birdTransform.position;
        vec.z = -1;
        birdTransform.position = vec;
    }
    /// <summary>
    /// Negates x scale only when the requested state differs, so repeated calls do not toggle it
    /// back.
    /// </summary>
    public virtual void flip(bool isFlip)
    {
        if (isFlip == isFlipped)
            return;

        isFlipped = isFlip;
        Vector3 vec = this.gameObject.transform.localScale;
        vec.x *= -1;
        this.gameObject.transform.localScale = vec;
    }

    /// <summary>
    /// Sets the sign of the y scale outright instead of toggling, so calling it twice has no
    /// further effect.
    /// </summary>
    public void flipY(bool isFlip)
    {
        Vector3 vec = gameObject.transform.localScale;
        vec.y = isFlip ? -Mathf.Abs(vec.y) : Mathf.Abs(vec.y);
        gameObject.transform.localScale = vec;
    }

    public void SetAnimationRateInSeconds(float animationRateInSeconds)
    {
        secondsPerFrame = animationRateInSeconds;
    }

    /// <summary>
    /// Exceptions are logged with their trace and swallowed, so a failing glow does not stop later
    /// frames.
    /// </summary>
    public void Update()
    {
        try
        {
            GlowBird();
        }
        catch(Exception ex)
        {
            Debug.Log(ex.Message + "\n" + ex.StackTrace);
        }
	}

    /// <summary>
    /// Order matters: atlasData must exist before InitColor points the skeleton data at it, and
    /// SkeletonAnimation must be added before ResetPlayerData fetches it. The collider is sized
    /// only once playerData and its 0.0023 scale exist.
    /// </summary>
    public void Init(string path, BirdProperties prop)
    {
        Properties = prop;

		atlasData = ScriptableObject.CreateInstance<AtlasAsset>();
		atlasData.atlasFile = new MyTextAsset();
		atlasData.atlasFile.text = File.ReadAllText(path + "/skeleton.atlas.txt");
		atlasData.atlasFile.bytes = File.ReadAllBytes(path + "/skeleton.atlas.txt");
		atlasData.atlasFile.name = "skeleton.atlas";
		atlasData.materials = loader.DataLoader.getInstance().GetMaterialByTexturePath(path + "/skeleton.png", false);

        this.gameObject.AddComponent<SkeletonAnimation>();
        InitColor(path, prop);

        BoxCollider2D col = this.gameObject.AddComponent<BoxCollider2D>();
        col.size = new Vector2(playerAnim.skeleton.Data.Width, playerAnim.skeleton.Data.Height) * playerData.scale;

        transform.position = new Vector3(transform.position.x, transform.position.y, 0f);
    }

    public void OnDestroy()
    {
        OptimalSpineManager.GetInstance().OptimalSpineDestroyed(this);
    }

    /// <summary>
    /// Makes a new skeleton asset on each call, with the fixed scale 0.0023, looping off and the
    /// component disabled.
    /// </summary>
    public void ResetPlayerData(string path)
    {
        playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        playerData.atlasAssets = new AtlasAsset[1];
        playerData.atlasAssets[0] = atlasData;
        playerData.skeletonJSON = new MyTextAsset();
        playerData.skeletonJSON.text = File.ReadAllText(path + "/shop.json");
        playerData.skeletonJSON.bytes = File.ReadAllBytes(path + "/shop.json");
        playerData.skeletonJSON.name = "shop";
        playerData.scale = 0.0023f;

        playerAnim = this.gameObject.GetComponent<SkeletonAnimation>();
        playerAnim.skeletonDataAsset = playerData;
        playerAnim.calculateNormals = true;
        playerAnim.loop = false;
        playerAnim.enabled = false;
    }

    public void InitColor(string path, BirdProperties prop)
    {
        // Reset, world transform and LateUpdate run first so that playerAnim.skeleton is built
        // from the new data before its slots are searched.
        ResetPlayerData(path);

        playerAnim.Reset();
        playerAnim.skeleton.UpdateWorldTransform();
        playerAnim.LateUpdate();
        Properties = prop;

        List<Spine.SlotData> animData = new List<Spine.SlotData>();
        bool isGlow = false;
        if (prop.colors != null)
        {
            for (int i = 0; i < prop.colors.Count; i++)
            {
                // prop.colors and prop.colorsPlpl are indexed in parallel; a 1 marks a glowing
                // colour, whose saturation and brightness are forced to 1.
                isGlow = prop.colorsPlpl[i] == 1;

                Color32 color;
                if (isGlow)
                {
                    HSBColor hsb = new HSBColor(util.Util.HexToColor(prop.colors[i].ToString()));
                    hsb.s = hsb.b = 1;
                    color = hsb.ToColor();
                }
                else
                {
                    color = util.Util.HexToColor(prop.colors[i].ToString());
                }

                foreach (var item in playerAnim.skeleton.Slots)
                {
                    // A substring match, so index 0 ("color1") also matches a slot named color12.
                    if (item.Data.Name.Contains("color" + (i + 1)))
                    {
                        animData.Add(item.Data);
                    }
                }

                for (int j = 0; j < animData.Count; j++)
                {
                    Spine.SlotData data = animData[j];

                    // These write the slot's setup colour, which only appears once
                    // SetSlotsToSetupPose runs below.
                    data.R = color.r / 255f;
                    data.G = color.g / 255f;
                    data.B = color.b / 255f;
                    data.A = color.a / 255f;

                    if (isGlow)
                        glowDataList.Add(new GlowData(data, new HSBColor(color)));
                }

                animData.Clear();
            }
        }
        playerAnim.skeleton.SetSlotsToSetupPose();
    }

    /// <summary>
    /// Each entry is copied out, advanced and stored back, and its new colour is written to the
    /// shared SlotData; the pose is then reset and LateUpdate called so the mesh shows the tint
    /// this frame.
    /// </summary>
    public void GlowBird()
    {
        for (int i = 0; i < glowDataList.Count; i++)
        {
            GlowData currentData = glowDataList[i];
            SlotData data = currentData.data;
            currentData.AddHue();

            Color32 color = currentData.color.ToColor();
            glowDataList[i] = currentData;

            data.R = color.r / 255f;
            data.G = color.g / 255f;
            data.B = color.b / 255f;
            data.A = color.a / 255f;
        }

		if (playerAnim != null) {
			playerAnim.skeleton.SetSlotsToSetupPose();
			playerAnim.LateUpdate ();
		}
    }
}
