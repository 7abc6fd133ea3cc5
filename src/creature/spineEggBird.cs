/*
 * Builds an egg from a Spine skeleton loaded out of Resources under "Eggs/<type>" and places it on
 * the scene floor. InitSpineEgg loads the atlas and skeleton, plays two looping tracks at random
 * speeds and adds a 2D box collider. It links whichever bird controller sits on the same object.
 * For the coloured egg type it spreads the given colours over the "color" slots and records
 * glowing ones for GlowEgg, which runs every Update. Positioning runs InitEggPosition, which sets
 * eggY and the depth limits, then RepositionItem, which maps a screen point to the floor with a
 * depth derived from its height.
 */
using animation;
using System.Collections;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using manager;
using util;
using loader;
using item;
using Spine.Unity;

namespace creature
{

    public class SpineEggBird : SpineAnimationController
    {
        private GameScene scene;
        /// <summary>
        /// Working position reused across RepositionItem's steps; it ends as the point handed to
        /// SetPositionFromScreenByY.
        /// </summary>
        public Vector3 v;

        /// <summary>
        /// Bounds in an 800 by 480 reference screen, scaled to the real screen size in
        /// RepositionItem.
        /// </summary>
        private static readonly Vector2 eggRandPositionMin = new Vector2(400, 8);
        private static readonly Vector2 eggRandPositionMax = new Vector2(692, 20);

        /// <summary>
        /// eggY, zMax and zMin are filled by InitEggPosition and read by RepositionItem and
        /// Get_Z_By_Y, so InitEggPosition must run first.
        /// </summary>
        public float eggY;
        public float zMax;
        public float zMin;

        /// <summary>
        /// False until the first RepositionItem, which picks a random spot; later calls start from
        /// the egg's current position.
        /// </summary>
        public bool wasInited;

        public static readonly int SPECIAL_EGG_TYPE = 3;
        private readonly int ORDINARY_EGG_TYPE = 1;
        private readonly int COLOURED_EGG_TYPE = 2;

        public static readonly float glowDif = 0.003f;
        public static readonly float glowRange = 0.1f;

        public IList<GlowData> glowDataList = new List<GlowData>();

        /// <summary>
        /// Same hue swing as the bird's glow, but with this class's 0.003 step: about seventeen
        /// frames up to baseHue + 0.05, then about thirty-four down to baseHue - 0.05.
        /// </summary>
        public struct GlowData
        {
            public SlotData data;
            public HSBColor color;
            public float dif;
            public float baseHue;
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

            public void AddHue()
            {
                if (up)
                {
                    color.h += dif;
                    curHue += dif;

                    if (curHue >= (baseHue + glowRange / 2))
                    {
                        up = false;
                    }

                    // Keeps color.h inside 0..1 while curHue stays unwrapped, so the turning
                    // points still work across the wrap.
                    if (color.h > 1)
                    {
                        --color.h;
                    }
                }
                else
                {
                    color.h -= dif;
                    curHue -= dif;

                    if (curHue <= (baseHue - glowRange / 2))
                    {
                        up = true;
                    }

                    if (color.h < 0)
                    {
                        ++color.h;
                    }
                }
            }
        }

        /// <summary>
        /// Set from an AnimatedBird component if one exists, otherwise from a SpineBird.
        /// </summary>
        public BirdController birdController { get; set; }

        public override void Start()
        {
        }

        public void InitSpineEgg(int eggType, IList colors, IList<int> plpls)
        {
            // InitEggPosition relies on this scene reference, so this assignment comes before any
            // positioning.
            scene = Camera.main.GetComponent<GameScene>();

            string path = "Eggs/" + eggType;
            TextAsset skeletonData = Resources.Load(path + "/skeleton") as TextAsset;

            atlasData = ScriptableObject.CreateInstance<AtlasAsset>();
            playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();

            atlasData.atlasFile = new MyTextAsset(Resources.Load(path + "/skeleton.atlas") as TextAsset);
            atlasData.materials = DataLoader.getInstance().GetMaterialByTexturePath(path + "/skeleton", true);
            playerData.atlasAssets = new AtlasAsset[1] { atlasData };
            playerData.skeletonJSON = new MyTextAsset(skeletonData);
            // Skeleton units are multiplied by 0.0023; the collider size below uses the same
            // factor.
            playerData.scale = 0.0023f;

            playerAnim = gameObject.AddComponent<SkeletonAnimation>();
            playerAnim.skeletonDataAsset = playerData;
            // The atlas is reset before the skeleton data, and the animation state is built from
            // that freshly reset data.
            playerAnim.skeletonDataAsset.atlasAssets[0].Reset();
            playerAnim.skeletonDataAsset.Reset();
            playerAnim.state = new AnimationState(playerAnim.skeletonDataAsset.GetAnimationStateData());
            playerAnim.calculateNormals = true;
            playerAnim.Reset();
            // Tracks "animation" and "animation2" loop together with random speeds (0.3 to 1 and
            // 0.3 to 2), so eggs do not move in step.
            playerAnim.state.SetAnimation(0, "animation", true).timeScale = Random.Range(0.3f, 1f);
            playerAnim.state.SetAnimation(1, "animation2", true).timeScale = Random.Range(0.3f, 2f);

            BoxCollider2D col = gameObject.AddComponent<BoxCollider2D>();
            // The collider is raised by 0.2 and sized from the skeleton bounds times the data
            // scale.
            col.offset = new Vector2(0f, 0.2f);
            col.size = new Vector2(playerAnim.skeleton.Data.Width, playerAnim.skeleton.Data.Height) * playerData.scale;

            if (GetComponent<AnimatedBird>() != null)
            {
                birdController = GetComponent<AnimatedBird>();
                birdController.initSettings();
            }
            else if (GetComponent<SpineBird>() != null)
            {
                birdController = GetComponent<SpineBird>();
                birdController.initSettings();
            }

            if (eggType == COLOURED_EGG_TYPE)
            {
                if (colors != null)
                {
                    List<SlotData> colorSlots = new List<SlotData>();

                    foreach (Slot slot in playerAnim.skeleton.Slots)
                    {
                        if (slot.Data.Name.Contains("color"))
                        {
                            colorSlots.Add(slot.Data);
                        }
                    }

                    List<Color32> slotColors = new List<Color32>(colorSlots.Count);

                    // Slots are shared out evenly, and the first colours each take one extra slot
                    // for the remainder. With 5 slots and 2 colours, colorBirdCount is 2 and
                    // colorBirdCountDif is 1, so colour 0 gets 3 slots and colour 1 gets 2.
                    int colorBirdCount = colorSlots.Count / colors.Count;
                    int colorBirdCountDif = colorSlots.Count % colors.Count;

                    IList<bool> plplList = new List<bool>();
                    for (int i = 0; i < colors.Count; ++i)
                    {
                        // plpls needs an entry for each colour; 1 marks a glowing colour, made
                        // fully saturated and bright below.
                        bool pl = (plpls[i] == 1);

                        Color32 c;

                        if (pl)
                        {
                            HSBColor hsb = new HSBColor(Util.HexToColor(colors[i].ToString()));
                            hsb.s = hsb.b = 1;
                            c = hsb.ToColor();
                        }
                        else
                        {
                            c = Util.HexToColor(colors[i].ToString());
                        }

                        for (int j = 0; j < colorBirdCount; ++j)
                        {
                            slotColors.Add(c);

                            plplList.Add(pl);
                        }

                        if (colorBirdCountDif > 0)
                        {
                            slotColors.Add(c);

                            plplList.Add(pl);

                            --colorBirdCountDif;                           
                        }
                    }

                    // slotColors and plplList are built in the same order, so the slot at index i
                    // gets colour i and glow flag i.
                    for (int i = 0; i < colorSlots.Count; ++i)
                    {
                        SlotData slotData = colorSlots[i];
                        Color32 c = slotColors[i];
                        slotData.R = c.r / 255f;
                        slotData.G = c.g / 255f;
                        slotData.B = c.b / 255f;
                        slotData.A = c.a / 255f;

                        if (plplList[i])
                        {
                            glowDataList.Add(new GlowData(slotData, new HSBColor(c)));
                        }
                    }
                }
                // Applies the setup pose so the new slot colours appear; this runs for the
                // coloured egg type even when colors is null.
                playerAnim.skeleton.SetSlotsToSetupPose(false);

            }

            // The egg is positioned here only when the scene's setBgSize flag is false.
            if (scene.setBgSize == false)
            {
                InitEggPosition();
            }
        }

        public override void Update()
        {
            base.Update();
            // The glow runs after the base update, unlike the bird, which glows first.
            GlowEgg();
        }

        public void GlowEgg()
        {
            for (int i = 0; i < glowDataList.Count; ++i)
            {
                GlowData glowData = glowDataList[i];

                SlotData glowSlotData = glowData.data;

                glowData.AddHue();

                Color32 nextColor = glowData.color.ToColor();

                // The struct copy is written back so the hue progress carries over to the next
                // frame.
                glowDataList[i] = glowData;

                glowSlotData.R = nextColor.r / 255f;
                glowSlotData.G = nextColor.g / 255f;
                glowSlotData.B = nextColor.b / 255f;
                glowSlotData.A = nextColor.a / 255f;
            }

            if (playerAnim != null)
            {
                // Copies the edited slot-data colours onto the live slots.
                playerAnim.skeleton.SetSlotsToSetupPose(true);
            }
        }

        public void InitEggPosition()
        {
            eggY = scene.bottomItemsY;
            // Depth limits come from the floor collider's vertical range, clamped to the scene's
            // global z limits.
            zMax = Get_Z_By_Y(scene.bottomColliderMaxY, GameScene.zMaxLimit, GameScene.zMinLimit);
            zMin = Get_Z_By_Y(scene.bottomColliderMinY, GameScene.zMaxLimit, GameScene.zMinLimit);

            RepositionItem();
        }

        public void RepositionItem()
        {
            if (wasInited == false)
            {
                // For a 1600 by 960 screen, x falls in 800 to 1384 and y in 16 to 40 pixels: right
                // of centre and near the bottom.
                v = new Vector2(
                    Random.Range(
                        eggRandPositionMin.x, eggRandPositionMax.x) / 800 * Screen.width,
                    Random.Range(
                        eggRandPositionMin.y,
                        eggRandPositionMax.y) / 480 * Screen.height);
                wasInited = true;
            }
            else
            {
                v = Camera.main.WorldToScreenPoint(this.transform.position);
            }

            // Projects the screen point onto the z 0 world plane before it is checked against the
            // scene colliders.
            v = Util.GetWorldPositionOnPlane(v, 0);

            bool isInAir = false;
            // Moves the point onto the scene's floor collider; the isInAir result is not used
            // afterwards.
            v = ItemController.MoveToCollider(v, scene, ref isInAir);

            SetPositionFromScreenByY(v);
        }

        /// <summary>
        /// Depth comes from the point's height. The point is reprojected at that depth, then y is
        /// pinned to eggY, so eggs share one floor line and differ only in x and depth.
        /// </summary>
        private void SetPositionFromScreenByY(Vector3 vec)
        {
            float zPos = Get_Z_By_Y(vec.y, zMax, zMin);
            vec = Camera.main.WorldToScreenPoint(vec);
            vec = Util.GetWorldPositionOnPlane(vec, zPos);
            vec.y = this.eggY;
            vec.z = zPos;
            this.transform.position = vec;
        }

        public float Get_Z_By_Y(float y, float maxLimit, float minLimit)
        {
            // Scales camera distance by how far y lies from eggY relative to y. With the camera at
            // z -10, eggY -2 and y -1, res is 10 * 1 / 1 = 10, then clamped into
            // minLimit..maxLimit.
            float res = Mathf.Abs(Camera.main.transform.position.z) * (y - eggY) / Mathf.Abs(y);

            return res > maxLimit ? maxLimit : res < minLimit ? minLimit : res;
        }

        public void ShowEggDialog()
        {
            // The dialog is blocked while cleaning the cage or editing items. An open egg or
            // friend's-bird dialog is hidden first, then this egg's dialog is shown.
            if (GameScene.gameMode != GameScene.GameMode.game_mode_clean_cage && GameScene.gameMode != GameScene.GameMode.game_mode_edit_item)
            {
                if (scene.eggDialogScript.IsOpen || scene.friendsBirdDialogScript.IsOpen)
                {
                    DialogManager.GetInstance().HideEggDialog();
                }
                DialogManager.GetInstance().ShowSpineEggDialog(this);
            }
        }
    }
}
