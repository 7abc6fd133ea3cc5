/*
 * Explains the egg types. Each EggNHandler sets a description and loads a matching preview image
 * from Resources under "Graphic/Mainview/", and Show always starts on the first type.
 */
using UnityEngine;

public class EggTypesDialog : Dialog
{
	public UILabel desc;
	public UITexture child;
	public UIToggle egg1, egg2, egg3, egg4, egg5;
	
	public override void Show ()
	{
		base.Show ();
		Egg1Handler ();
	}

	public void Hide ()
	{
		base.Hide ();
	}
	
	public void Egg1Handler ()
	{
		desc.text = "Fish will look identhical to the one of the parents";
		LoadChildImage ("bird_male");
	}
	
	public void Egg2Handler ()
	{
		desc.text = "Fish will inherit colors from both parents";
		LoadChildImage ("bird_yellow");
	}
	
	public void Egg3Handler ()
	{
		desc.text = "Fish will inherit mixed colors of the parents";
		LoadChildImage ("bird_blue");
	}
	
	public void Egg4Handler ()
	{
		desc.text = "Fish will have exotic colors unrelated to it's parents";
		LoadChildImage ("bird_violet");
	}
	
	public void Egg5Handler ()
	{
		desc.text = "COMING SOON!";
		LoadChildImage ("question_mark"); //Comming soon graphics:-
	}
	
	public void LoadChildImage (string childName)
	{  
		
		ResetTexture (child); // call function to reset texture
		
		// Resources.Load returns null when no asset exists at the path, and the "as" cast gives
		// null for a non-texture, so the texture stays empty after the reset.
		child.mainTexture = Resources.Load ("Graphic/Mainview/" + childName) as Texture;	
		
	}
	
	/**
	* Reset texture image
	*/
	public void ResetTexture (UITexture texture)
	{
		// The texture is cleared and all children of its object are destroyed before the new image
		// is set.
		texture.mainTexture = null;
		// remove children
		while (texture.transform.childCount > 0) {
			NGUITools.Destroy (texture.transform.GetChild (0).gameObject);
		}
	}
}
