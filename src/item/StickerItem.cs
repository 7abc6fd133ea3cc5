/*
 * Treats an item as a sticker that stands on a horizontal span between two points. When the points
 * are unset, initItemSettings puts them at the left and right ends of the bottom edge of the
 * current region. flip mirrors both points inside the region before calling the base flip. The
 * sticker draws at sorting order 3, and Start raises its collider to at least 0.75 units tall.
 * Interact only records the cursor's world position.
 */
using UnityEngine;

using data;
using util;

namespace item
{
    public class StickerItem : ItemController
    {
        private static readonly float STICKER_HEIGHT = 0.75f;

        public StickerItem ()
        {
        }

        public override void flip (bool isFlip)
        {
            // Returns early when the state does not change, so the points are never mirrored
            // twice.
            if (isFlip == isFlipped) {
                return;
            }
            // Mirrors x inside the region as x' = ox + w - (x - ox). With offset.x 1, width 4 and
            // x 2, x' = 1 + 4 - 1 = 4.
            standingPoint1 = new Vector2 (curRegion.offset.x + curRegion.sprite.bounds.size.x - (standingPoint1.x - curRegion.offset.x), standingPoint1.y);
            standingPoint2 = new Vector2 (curRegion.offset.x + curRegion.sprite.bounds.size.x - (standingPoint2.x - curRegion.offset.x), standingPoint2.y);
            base.flip (isFlip);
        }

        public override void initItemSettings ()
        {
            base.initItemSettings ();

            // float.MinValue marks a point as unset. Point 1 then goes to the left offset at the
            // packed height, and point 2 to point 1 shifted by the packed width.
            if (standingPoint1.x == float.MinValue) {
                standingPoint1 = new Vector2 (curRegion.offset.x, curRegion.packedWH.y);
            }
            if (standingPoint2.x == float.MinValue) {
                standingPoint2 = new Vector2 (standingPoint1.x + curRegion.packedWH.x, standingPoint1.y);
            }
            if (spriteRenderer != null) {
                spriteRenderer.sortingOrder = 3;
            }
        }

        public override void Interact ()
        {
            cursorPosition = Util.GetWorldPositionOnPlane (Input.mousePosition, 0);
        }

        public override void Start ()
        {
            base.Start ();
            BoxCollider2D boxCollider = gameObject.GetComponent<BoxCollider2D> ();
            if (boxCollider != null) {
                // Only a collider shorter than STICKER_HEIGHT is changed; its width is kept.
                if (boxCollider.size.y < STICKER_HEIGHT) {
                    boxCollider.size = new Vector2 (boxCollider.size.x, STICKER_HEIGHT);
                }
            }
        }

        public override void Update ()
        {
            base.Update ();
        }
    }
}
