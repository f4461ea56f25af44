/*
 * Places the sprite's pixel rect so its pivot sits at the origin, and pivotOffset is that rect's
 * centre: a 32×16 sprite with pivot (8,8) gives rect (-8,-8,32,16) and offset (8,0).
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
    public partial class SpriteAnimation
    {
        /// <summary>
        /// スプライトの矩形（ピボット原点）と、ピボットから見た中心のオフセットを求めます
        /// </summary>
        public static void getSizeRectAndOffset(Sprite sprite, out Rect sizeRect, out Vector2 pivotOffset)
        {
            sizeRect    = new Rect(-sprite.pivot.x, -sprite.pivot.y, sprite.rect.width, sprite.rect.height);
            pivotOffset = sizeRect.center;
        }
    } /* class */
} /* namespace */
