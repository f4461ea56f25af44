/*
 * Moves a sprite spot to the player's position every physics step and sizes it to lowSize or
 * highSize. When itemName is set, the spot starts high if the inventory holds that item, and that
 * item's unload event re-checks it. The size is only rewritten when isHigh differs from the last
 * applied value.
 */
using UnityEngine;

namespace SyvoNo.Triglav
{
  public class PlayerSpotController : MonoBehaviour {
    public bool isHigh = false;
    private bool isCurrentHigh = false;
    public SpriteRenderer spot;
    public string itemName;

    public int lowSize = 128;
    public int highSize = 512;

    // Use this for initialization
    void Start ()
    {
      init();
    }

    private void FixedUpdate()
    {
      doUpdate();
    }

    private void init()
    {
      if (!string.IsNullOrEmpty(itemName))
      {
        // Finding the item also registers the unload handler as a side effect.
        isHigh = checkItemAndAddEvent();
      }

      sizeUpdate();
      positionUpdate();
    }

    private void doUpdate()
    {
      positionUpdate();

      if (isHigh != isCurrentHigh)
      {
        sizeUpdate();
      }
    }

    /// <summary>
    /// Re-checks the inventory after an unload; if the item is still found, another handler is
    /// registered.
    /// </summary>
    private void onRemoveItem()
    {
      isHigh = checkItemAndAddEvent();
    }

    private void positionUpdate()
    {
      transform.position = PlayerController.instance.transform.position;
    }

    private void sizeUpdate()
    {
      if (spot != null)
      {
        float size = isHigh ? highSize : lowSize;
  
        spot.size = new Vector2(size, size);
        // The cast gives null if the spot sits on a plain Transform rather than a RectTransform.
        var rectTransform = spot.transform as RectTransform;
        rectTransform.sizeDelta = new Vector2(size, size);
      }
      
      isCurrentHigh = isHigh;
    }

    private bool checkItemAndAddEvent()
    {
      var result = false;
      var itemIndex = UIInventoryController.getItemByName(itemName);

      // A negative index means the item is not in the inventory.
      if (itemIndex >= 0)
      {
        var itemController = UIInventoryController.instance.slotItems[itemIndex];
        itemController.m_onUnload += onRemoveItem;
        result = true;
      }

      return result;
    }
  }
}
