/*
 * Builds a Spine skeleton at runtime from Resources assets rather than from editor-made data
 * assets: an atlas asset gets a Sprites/Default material textured from "Skeletons/skeleton", a
 * skeleton data asset wraps it with the skeleton text, and a SkeletonAnimation on a new GameObject
 * loops "walk" with skin "adult-happy".
 */
using UnityEngine;
using Spine.Unity;

public class SpineExample : MonoBehaviour
{
    public SkeletonAnimation playerAnim;
    public SkeletonDataAsset playerData;
    public AtlasAsset atlasdata;

    /// <summary>
    /// This field hides the inherited gameObject, so the skeleton lives on a separately created
    /// object, not on the one holding this script.
    /// </summary>
    GameObject gameObject;

    // Use this for initialization
    void Start()
    {
        atlasdata = ScriptableObject.CreateInstance<AtlasAsset>();
        playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();

        TextAsset atlasText = (TextAsset)Resources.Load("Skeletons/skeleton.atlas", typeof(TextAsset));
        atlasdata.atlasFile = new MyTextAsset(atlasText);
        Material[] material = new Material[1];
        material[0] = new Material(Shader.Find("Sprites/Default"));
        Texture t = (Texture)Resources.Load("Skeletons/skeleton", typeof(Texture));
        material[0].mainTexture = t;
        atlasdata.materials = material;
        playerData.atlasAssets = new AtlasAsset[1];
        playerData.atlasAssets[0] = atlasdata;


        TextAsset skeletonText = (TextAsset)Resources.Load("Skeletons/skeleton", typeof(TextAsset));
        playerData.skeletonJSON = new MyTextAsset(skeletonText);

        gameObject = new GameObject();
        gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);

        // Set before GetAnimationStateData below reads the skeleton data.
        playerData.scale = 0.03f;

        playerAnim = gameObject.AddComponent<SkeletonAnimation>();
        playerAnim.skeletonDataAsset = playerData;
        playerAnim.state = new Spine.AnimationState(playerAnim.skeletonDataAsset.GetAnimationStateData());

        playerAnim.initialSkinName = "adult-happy";
        playerAnim.calculateNormals = true;
        playerAnim.AnimationName = "walk";
        playerAnim.loop = true;
        // Reset applies the skin, animation and loop set above.
        playerAnim.Reset();
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
