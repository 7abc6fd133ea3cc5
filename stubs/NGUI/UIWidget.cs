// Stand-in for NGUI's widgets (UIWidget, UILabel, UIBasicSprite, UISprite, UITexture) and UIPanel: they keep the state the code sets and reads.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	// Corners in world space, bottom-left, top-left, top-right, bottom-right, of a widget pivoted at its centre.
	public Vector3[] worldCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			return new Vector3[] {
				transform.TransformPoint(new Vector3(-x, -y)), transform.TransformPoint(new Vector3(-x, y)),
				transform.TransformPoint(new Vector3(x, y)), transform.TransformPoint(new Vector3(x, -y)) };
		}
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }
	public Flip flip = Flip.Nothing;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;

	// Sizes the widget to its texture's pixels.
	public void MakePixelPerfect()
	{
		if (mainTexture == null) return;
		width = mainTexture.width;
		height = mainTexture.height;
	}
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector2 clipOffset;
	public float width { get; set; }

	// Rebuilds the panel's draw calls: nothing is drawn here.
	public void Refresh() { }
}
