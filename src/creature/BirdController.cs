using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using data;
using item;
using texturePacker;

namespace creature
{
	/// <summary>
	/// A fish in the tank, drawn from atlas frames (AnimatedBird) or by Spine (SpineBird).
	/// </summary>
	public interface BirdController
	{
		BirdData birdData { get; set; }
		GameObject birdObject { get; }
		Transform birdTransform { get; }
		/// <summary>
		/// The item the fish is using or heading for, if any.
		/// </summary>
		ItemController interactingItem { get; set; }
		IList<AtlasRegion> spriteRegions { get; set; }
		float swimSpeed { get; set; }

		GameObject getGameObject ();
		float getX ();
		void initSettings ();
		void Flip (bool isFlip);
		void gotoAndPlay (string animName);
		/// <summary>
		/// Reads the foot offset from the root attributes of the fish's layout XML.
		/// </summary>
		void setOffset (XmlAttributeCollection xmlAttributes);
		/// <summary>
		/// Reads the keyframe elements of the fish's layout XML.
		/// </summary>
		void addKeyframe (XmlNodeList keyFrameTag);
	}
}
