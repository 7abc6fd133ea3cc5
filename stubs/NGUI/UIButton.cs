// Stand-in for NGUI's input widgets (UIButton, UIToggle, UISlider, UIInput) and, as UIClick, for the tap that NGUI's UICamera turns into OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color hover = Color.white, pressed = Color.white, disabledColor = Color.gray;
	public string hoverSprite, pressedSprite, disabledSprite;

	string normal;
	Color defColor = Color.white;
	bool on = true;

	// Each copy of a prefab has its own list, as Unity's copy of serialized lists gives it.
	void Awake() { onClick = new List<EventDelegate>(onClick); }

	public string normalSprite { get { return normal; } set { normal = value; Show(); } }
	public Color defaultColor { get { return defColor; } set { defColor = value; Show(); } }
	public bool isEnabled { get { return enabled && on; } set { on = value; Show(); } }

	// The button's own sprite shows its state: the normal sprite and colour, or the disabled ones.
	void Show()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null) return;
		string name = isEnabled ? normal : disabledSprite;
		if (!string.IsNullOrEmpty(name)) sprite.spriteName = name;
		sprite.color = isEnabled ? defColor : disabledColor;
	}

	public void OnClick()
	{
		if (!isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool state;

	// Checking a toggle of a group unchecks the others of that group.
	public bool value
	{
		get { return state; }
		set
		{
			if (state == value) return;
			state = value;
			if (value && group != 0)
				foreach (UIToggle t in list.ToArray()) if (t != this && t.group == group) t.value = false;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	void Awake() { onChange = new List<EventDelegate>(onChange); }
	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	public void OnClick()
	{
		if (enabled && !(group != 0 && state)) value = !state;
	}
}

public class UISlider : MonoBehaviour
{
	float amount;
	public float value { get { return amount; } set { amount = Mathf.Clamp01(value); } }
}

public class UIInput : MonoBehaviour
{
	public string value = "";
	public bool isSelected;
}

// What NGUI's camera does on a tap of an object: an active object whose button (if any) is enabled gets OnClick,
// which runs the button's onClick delegates, flips a toggle and reaches the object's own scripts.
public static class UIClick
{
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		UIButton button = go.GetComponents<UIButton>().Length > 0 ? go.GetComponent<UIButton>() : null;
		if (button != null && !button.isEnabled) return false;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
