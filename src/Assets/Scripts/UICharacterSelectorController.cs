/*
 * Each physics step, sizes and places a selection frame around the parent character and, for
 * enemies, shows their display name below it. Size and offset come from the first parent source
 * found: CharacterAnimationController, then SpriteAnimation, then the SpriteRenderer's sprite. The
 * frame is made 5% taller and shifted down by the added height, with values divided by this
 * object's world scale.
 */
using UnityEngine;

namespace SyvoNo.Triglav {
	//-----コモン-----
	public class UICharacterSelectorController : MonoBehaviour
	{
		public Transform pivot;
		public SpriteRenderer selector;
		public TextMesh text;

		const float pivotZ = -50f;

		private void Awake()
		{
			// Clears the label so it starts empty if no size source is ever found and the label is
			// never set.
			text.text = string.Empty;
			doUpdate();
		}

		private void FixedUpdate()
		{
			doUpdate();
		}

		private void doUpdate()
		{
			Vector2 objectSize = Vector2.zero;
			Vector2 objectOffset = Vector2.zero;

			var anime = GetComponentInParent<CharacterAnimationController>();
			if (anime != null) {
				Rect rect;
				anime.getSizeAndOffset(out rect, out objectOffset);
				objectSize = new Vector2(rect.width, rect.height);
			} else {
				var anime2 = GetComponentInParent<SpriteAnimation>();
				if (anime2 != null) {
					objectSize = anime2.sizeRect.size;
					objectOffset = anime2.pivotOffset;
				} else {
					var sd = GetComponentInParent<SpriteRenderer>();
					if (sd != null && sd.sprite != null) {
						Rect rect;
						SpriteAnimation.getSizeRectAndOffset(sd.sprite, out rect, out objectOffset);
						objectSize = rect.size;
					}
				}
			}

			// Scale is the selector sprite's pixel rect divided by this object's world scale;
			// selector.size below divides by the same factors, so the frame's world size works out
			// to newSize.
			selector.transform.localScale = new Vector3(
				selector.sprite.rect.width / transform.lossyScale.x,
				selector.sprite.rect.height / transform.lossyScale.y,
				1f);

			// Zero size means no source supplied a size, so position, size and label keep their
			// previous values.
			if (objectSize != Vector2.zero) {
				var enemy = GetComponentInParent<EnemyController>();
				var newSize = new Vector2(objectSize.x, objectSize.y*1.05f);
				// Example: size (40, 60) gives newSize (40, 63), and an offset y of 10 becomes 10
				// - 3 = 7 before dividing by world scale.
				objectOffset = new Vector2(objectOffset.x / transform.lossyScale.x, (objectOffset.y - (newSize.y - objectSize.y)) / transform.lossyScale.y);
				selector.size = new Vector2(
					newSize.x / selector.transform.localScale.x / transform.lossyScale.x,
					newSize.y / selector.transform.localScale.y / transform.lossyScale.y);
				pivot.localPosition = objectOffset;
				pivot.localScale = new Vector3(1f, 1f, 1f/transform.lossyScale.z);
				if (enemy != null) {
					string nameStr = string.Empty;
					// Japanese uses the uppercased Japanese name, and if that is empty the goto
					// chain falls through to default and uses the general name. Every other listed
					// language starts with an empty name and also reaches default.
					switch (Universe.instance.language) {
					case SystemLanguage.Japanese: {
							nameStr = enemy.stats.dispName_jp.ToUpper();
							if (!string.IsNullOrEmpty(nameStr)) break;
						}
						goto case SystemLanguage.German;
					case SystemLanguage.German: {
							if (!string.IsNullOrEmpty(nameStr)) break;
						}
						goto case SystemLanguage.Italian;
					case SystemLanguage.Italian: {
							if (!string.IsNullOrEmpty(nameStr)) break;
						}
						goto case SystemLanguage.French;
					case SystemLanguage.French: {
							if (!string.IsNullOrEmpty(nameStr)) break;
						}
						goto case SystemLanguage.Spanish;
					case SystemLanguage.Spanish: {
							if (!string.IsNullOrEmpty(nameStr)) break;
						}
						goto case SystemLanguage.Russian;
					case SystemLanguage.Russian: {
							if (!string.IsNullOrEmpty(nameStr)) break;
						}
						goto case SystemLanguage.Chinese;
					case SystemLanguage.Chinese: {
							if (!string.IsNullOrEmpty(nameStr)) break;
						}
						goto default;
					default: {
							nameStr = enemy.stats.dispName.ToUpper();
						}
						break;
					}
					text.text = nameStr;
				} else {
					text.text = string.Empty;
				}
				// Places the label at the bottom edge of the enlarged frame.
				text.transform.localPosition = new Vector3(0f, -newSize.y/2f, text.transform.localPosition.z);
			}
		}
	}
}//SyvoNo.Triglav
