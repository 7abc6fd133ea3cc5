using UnityEngine;
using data;

/// <summary>
/// Whatever is drawn in the tank (fish, eggs, items), sorted together by height. In the global
/// namespace because creature files use it without importing animation.
/// </summary>
public abstract class BaseAnimation : MonoBehaviour
{
	/// <summary>
	/// Animation names of a fish; random animations are numbered ("random1", "random2" ...).
	/// </summary>
	public static readonly string ANIM_NAME_SWIM = "swim";
	public static readonly string ANIM_NAME_EAT = "eat";
	public static readonly string ANIM_NAME_RANDOM = "random";
	public static readonly string ANIM_NAME_FINGER = "finger";

	/// <summary>
	/// The fish or item data this object shows.
	/// </summary>
	public abstract GlobalData GetData();

	/// <summary>
	/// Height of the drawn object in world units; 0 without a renderer.
	/// </summary>
	public float getHeight()
	{
		Renderer objectRenderer = GetComponent<Renderer>();
		return objectRenderer == null ? 0f : Mathf.Abs(objectRenderer.bounds.size.y);
	}
}
