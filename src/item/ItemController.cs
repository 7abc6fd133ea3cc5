using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using animation;
using data;
using manager;
using util;

namespace item
{
	/// <summary>
	/// An item standing on the tank floor. itemData.x and y hold, in screen pixels, the middle of
	/// the item's bottom edge. A tap makes it Interact; in the item edit mode of the player's own
	/// tank a drag moves it over the floor and a long press opens its properties.
	/// </summary>
	public class ItemController : AnimationController
	{
		/// <summary>
		/// Touches held this long without moving are long presses.
		/// </summary>
		public static readonly float LONG_TOUCH_SECONDS = 1f;
		/// <summary>
		/// A touch moving farther than this (world units) drags the item.
		/// </summary>
		public static readonly float DRAG_DISTANCE = 0.1f;
		public static readonly float PING_PONG_HEIGHT = 0.3f;
		public static readonly float PING_PONG_SECONDS = 0.2f;

		public ItemData itemData;
		public bool isPositionChanged;
		/// <summary>
		/// Where fish stand on the item, from its bottom-left; float.MinValue until a kind of item
		/// sets them.
		/// </summary>
		public Vector2 standingPoint1 = new Vector2 (float.MinValue, float.MinValue);
		public Vector2 standingPoint2 = new Vector2 (float.MinValue, float.MinValue);
		/// <summary>
		/// Where a fish enters the item, from its bottom-left: the footX and footY of the item's
		/// layout in items_data.xml.
		/// </summary>
		public Vector2 fishHousePoint;

		protected GameScene gameScene;
		/// <summary>
		/// The current touch has become a drag.
		/// </summary>
		protected bool isDragging;
		protected Vector3 cursorPosition;
		protected float longTouchTimer;
		protected bool isTouchStarted;

		public override GlobalData GetData ()
		{
			return itemData;
		}

		/// <summary>
		/// Shows the item as itemData says (frame, flip, zoom, place); spriteRegions and itemData
		/// must be set first.
		/// </summary>
		public virtual void initItemSettings ()
		{
			gameScene = Camera.main.GetComponent<GameScene> ();
			initSettings ();
			float size = 1f + itemData.zoomValue;
			transform.localScale = new Vector3 (itemData.isFlipped * size, size, 1f);
			isFlipped = itemData.isFlipped < 0;
			IDictionary<string, string> layout;
			ItemsData itemsData = DataManager.GetInstanse ().itemsData;
			if (itemsData != null && itemData.itemId != null && itemsData.items.TryGetValue (itemData.itemId, out layout)
				&& layout.ContainsKey ("footX") && layout.ContainsKey ("footY")) {
				fishHousePoint = new Vector2 (float.Parse (layout ["footX"]) / Global.pixelsToUnits, float.Parse (layout ["footY"]) / Global.pixelsToUnits);
			}
			// Decorations and producers animate by themselves; the other kinds show the frame of
			// their state.
			if (itemData.itemTypeString.Equals ("decorative") || itemData.isTypeProducer) {
				play ();
			}
			InitItemPosition ();
		}

		/// <summary>
		/// Puts the item where itemData says, kept on the floor; an item not placed yet gets a
		/// random spot on the floor, to be sent with the next position update.
		/// </summary>
		public void InitItemPosition ()
		{
			if (gameScene == null || Camera.main == null) {
				return;
			}
			Vector2 basePoint;
			if (itemData.x < 0 || itemData.y < 0) {
				// Placed once the floor is known.
				if (gameScene.bgBottomColliderPoints == null) {
					return;
				}
				float y = Random.Range (gameScene.bottomColliderMinY, gameScene.bottomColliderMaxY);
				basePoint = new Vector2 (gameScene.GetXByYInCollider (y), y);
			} else {
				basePoint = Util.GetWorldPositionOnPlane (new Vector3 (itemData.x, itemData.y, 0f), 0f);
			}
			SetBasePoint (basePoint);
		}

		/// <summary>
		/// Moves the middle of the item's bottom edge to the world point (kept on the floor) and
		/// records it in itemData.
		/// </summary>
		private void SetBasePoint (Vector2 basePoint)
		{
			bool isInAir = false;
			basePoint = MoveToCollider (basePoint, gameScene, ref isInAir);
			Vector3 screenPoint = Camera.main.WorldToScreenPoint (new Vector3 (basePoint.x, basePoint.y, 0f));
			// Half a pixel covers the rounding of the way from screen to world and back.
			if (Mathf.Abs (itemData.x - screenPoint.x) > 0.5f || Mathf.Abs (itemData.y - screenPoint.y) > 0.5f) {
				itemData.x = screenPoint.x;
				itemData.y = screenPoint.y;
				isPositionChanged = true;
			}
			float scaleY = Mathf.Abs (transform.localScale.y);
			float above = curRegion == null ? 0f : (curRegion.offset.y + curRegion.packedWH.y / 2) * scaleY;
			transform.position = new Vector3 (basePoint.x, basePoint.y + above, transform.position.z);
		}

		/// <summary>
		/// The point itself when it lies on the floor collider of the scene, otherwise the nearest
		/// point of the floor's outline; isInAir tells whether the point was above the floor.
		/// </summary>
		public static Vector2 MoveToCollider (Vector2 point, GameScene scene, ref bool isInAir)
		{
			Vector2[] outline = scene == null ? null : scene.bgBottomColliderPoints;
			if (outline == null || outline.Length < 3) {
				return point;
			}
			bool inside = false;
			for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++) {
				Vector2 a = outline [i], c = outline [j];
				if ((a.y > point.y) != (c.y > point.y) && point.x < (c.x - a.x) * (point.y - a.y) / (c.y - a.y) + a.x) {
					inside = !inside;
				}
			}
			isInAir = !inside && point.y > scene.bottomColliderMaxY;
			if (inside) {
				return point;
			}
			Vector2 nearest = point;
			float nearestDistance = float.MaxValue;
			for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++) {
				Vector2 a = outline [j], edge = outline [i] - outline [j];
				float length2 = edge.x * edge.x + edge.y * edge.y;
				float t = length2 == 0 ? 0 : Mathf.Clamp01 (((point.x - a.x) * edge.x + (point.y - a.y) * edge.y) / length2);
				Vector2 onEdge = a + edge * t;
				float distance = (onEdge.x - point.x) * (onEdge.x - point.x) + (onEdge.y - point.y) * (onEdge.y - point.y);
				if (distance < nearestDistance) {
					nearestDistance = distance;
					nearest = onEdge;
				}
			}
			return nearest;
		}

		/// <summary>
		/// Keeps the item's bottom on its spot after its scale changed.
		/// </summary>
		public void ChangeItemSize ()
		{
			InitItemPosition ();
		}

		/// <summary>
		/// Takes up the mirroring the caller has set on the x scale.
		/// </summary>
		public void FlipItem ()
		{
			flip (!isFlipped);
		}

		/// <summary>
		/// A short hop that shows where a new item was put.
		/// </summary>
		public void PingPongItem ()
		{
			Vector3 position = transform.position;
			transform.DOMove (position + new Vector3 (0f, PING_PONG_HEIGHT, 0f), PING_PONG_SECONDS, false).OnComplete (delegate {
				transform.DOMove (position, PING_PONG_SECONDS, false);
			});
		}

		/// <summary>
		/// Starts a touch on the item; false when the world takes no touches now.
		/// </summary>
		public virtual bool OnMouseDown ()
		{
			if (!InputController.GetInstance ().AllowWorldTouch ()) {
				return false;
			}
			isDragging = false;
			cursorPosition = Util.GetWorldPositionOnPlane (Input.mousePosition, 0);
			longTouchTimer = 0;
			isTouchStarted = true;
			return true;
		}

		/// <summary>
		/// A touch let go before it became a drag or a long press is a tap.
		/// </summary>
		public virtual void OnMouseUp ()
		{
			if (isTouchStarted && !isDragging && GameScene.gameMode == GameScene.GameMode.game_mode_interaction) {
				Interact ();
			}
			isTouchStarted = false;
		}

		/// <summary>
		/// Opens the item's properties (its own tank only).
		/// </summary>
		private void OnLongTouch ()
		{
			if (Global.currentViewMode == Global.ViewMode.viewModeUser) {
				DialogManager.GetInstance ().ShowItemPropertiesDialog (this);
			}
		}

		/// <summary>
		/// What a tap on the item does; nothing for a plain decoration.
		/// </summary>
		public virtual void Interact ()
		{
		}

		/// <summary>
		/// What a fish using the item changes on it; nothing for a plain decoration.
		/// </summary>
		public virtual void ChangeState ()
		{
		}

		/// <summary>
		/// A fish goes into the item; only houses take fish in.
		/// </summary>
		public virtual void AcceptBird (GameObject birdGameObject)
		{
		}

		public virtual void ReleaseBird (GameObject birdGameObject)
		{
		}

		public override void Update ()
		{
			base.Update ();
			if (!isTouchStarted) {
				return;
			}
			if (!Input.GetMouseButton (0)) {
				isTouchStarted = false;
				return;
			}
			if (GameScene.gameMode != GameScene.GameMode.game_mode_edit_item || Global.currentViewMode != Global.ViewMode.viewModeUser) {
				return;
			}
			longTouchTimer += Time.deltaTime;
			Vector3 touch = Util.GetWorldPositionOnPlane (Input.mousePosition, 0);
			Vector3 moved = touch - cursorPosition;
			if (isDragging || Mathf.Sqrt (moved.x * moved.x + moved.y * moved.y) > DRAG_DISTANCE) {
				isDragging = true;
				Vector2 basePoint = Util.GetWorldPositionOnPlane (new Vector3 (itemData.x, itemData.y, 0f), 0f);
				SetBasePoint (basePoint + (Vector2)moved);
				cursorPosition = touch;
			} else if (longTouchTimer >= LONG_TOUCH_SECONDS) {
				isTouchStarted = false;
				SendMessage ("OnLongTouch", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
