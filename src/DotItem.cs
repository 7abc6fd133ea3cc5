/*
 * Exposes one UIToggle reference and has no behavior of its own.
 */
using UnityEngine;

public class DotItem : MonoBehaviour {

	public UIToggle dotToggleBtn;
}
