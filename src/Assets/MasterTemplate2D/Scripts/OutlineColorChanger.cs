/*
 * Cycles its sprite's material color along the gradient at colorIndex in the shared
 * SpriteOutlineColors instance, looping once every duration seconds. The component removes itself
 * when there is no SpriteRenderer.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
  public class OutlineColorChanger: MonoBehaviour
  {
    private float _t;
    public int colorIndex = 0;
    private Material material;

    private void Awake()
    {
      var spRend = GetComponent<SpriteRenderer>();

      if (spRend != null)
      {
        material = spRend.material;
      }
      else
      {
        Destroy(this);
      }
    }

    private void FixedUpdate()
    {
      if (
        (material != null)&&
        (SpriteOutlineColors.instance != null) &&
        SpriteOutlineColors.instance.colors.Length > colorIndex)
      {
        // Elapsed time is divided by the entry's duration and wrapped by Mathf.Repeat. For
        // example, with a duration of 2 the end of the gradient is reached after 2 seconds, and
        // then it starts over.
        _t += Time.fixedDeltaTime / SpriteOutlineColors.instance.colors[colorIndex].duration;
        material.color =
          SpriteOutlineColors.instance.colors[colorIndex]
            .gradient.Evaluate(Mathf.Repeat(_t, 1.0f));
      }
    }
  }
}
