/*
 * Keeps a single shared set of inventory slot components found under this object and answers
 * queries and changes on them, by slot index or by item name. Awake publishes the instance and
 * starts a coroutine that collects the child ItemController components, waits for
 * UIRoot.initialized, numbers each slot and then raises the static initialized flag. Equip counts
 * are kept per category, with the IgnoreEquipCount bit masked off, so counting up, counting down
 * and the limit check share the same keys. Some static helpers return a default when no instance
 * exists, while others read _instance directly and need Awake to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoNo.Triglav
{
public class UIInventoryController : MonoBehaviour
{
    /// <summary>
    /// Static and false until the init coroutine has numbered every slot, so other code can poll it
    /// to know the inventory is ready.
    /// </summary>
    public static bool initialized = false;

    /// <summary>
    /// Filled in hierarchy order by GetComponentsInChildren; the array index is the slot number
    /// used by every method here, and moveSlotItem swaps entries in place.
    /// </summary>
    public ItemController[]               slotItems;
    /// <summary>
    /// Set in Awake, so if several of these components exist, the last one to wake is the one the
    /// static helpers use.
    /// </summary>
    private static UIInventoryController  _instance     = null;
    /// <summary>
    /// Keys are categories after getItemCategory has masked them; a missing key reads as a count of
    /// zero.
    /// </summary>
    public  Dictionary<ItemType, int>     equipCounts   = new Dictionary<ItemType, int>();

    public static UIInventoryController instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
        StartCoroutine(init());
    }

    IEnumerator init()
    {
        // Slots are gathered before the wait, and StartCoroutine runs up to the first yield at
        // once, so slotItems is already set when Awake returns, even though the slots are not yet
        // numbered.
        slotItems = GetComponentsInChildren<ItemController>();

        // Polls once per frame until UIRoot reports that it is ready.
        while (!UIRoot.initialized)
        {
            yield return null;
        }

        for (int i = 0; i < slotItems.Length; i++)
        {
            // Each slot receives its own array index.
            slotItems[i].init(i);
        }

        initialized = true;
    }

    public static int getSlotCount()
    {
        return _instance.slotItems.Length;
    }

    public void incEquipCount(ItemType itemType)
    {
        // Masks off the ignore flag, so, for example, Sword|IgnoreEquipCount is counted under
        // Sword.
        itemType   = getItemCategory(itemType);
        if (equipCounts.ContainsKey(itemType))
        {
            equipCounts[itemType] += 1;
        }
        else
        {
            equipCounts.Add(itemType, 1);
        }
    }

    public void decEquipCount(ItemType itemType)
    {
        itemType   = getItemCategory(itemType);
        // Decrementing a category that was never counted does nothing, and a count that falls
        // below zero is clamped back to zero.
        if (equipCounts.ContainsKey(itemType))
        {
            equipCounts[itemType] -= 1;
            if (equipCounts[itemType] < 0)
                equipCounts[itemType] = 0;
        }
    }

    public bool checkEquipCountLimit(ItemType itemType, Universe.PlayerClass playerClass)
    {
        itemType                = getItemCategory(itemType);
        int equipCount          = getEquipCount(itemType);
        Dictionary<ItemType, int> formula   = PlayerDefine.getEquipLimit(playerClass);
        // True means the limit has been reached or passed, e.g. limit 2 and count 2 gives true.
        // The limit table from PlayerDefine must contain the masked category, or the dictionary
        // indexer throws.
        return (formula[itemType] <= equipCount);
    }

    public int getEquipCount(ItemType itemType)
    {
        int count = 0;
        itemType   = getItemCategory(itemType);
        if (equipCounts.ContainsKey(itemType))
        {
            count = equipCounts[itemType];
        }
        return count;
    }

    private ItemType getItemCategory(ItemType itemType)
    {
        // Clears only the IgnoreEquipCount bits and keeps every other type bit.
        return (itemType & ~ItemType.IgnoreEquipCount);
    }

    /// <summary>
    /// 해당 아이템 타입이 이미 장착된 해당 타입의 아이템이 있는 경우, 빼는 것을 시도합니다.
    /// </summary>
    public bool tryConflictUnequip(ItemType itemType)
    {
        bool isTryed    = false;
        // Only these equipment kinds take part; any other type returns false without touching a
        // slot.
        if (CommonHelper.checkItemType(itemType, (ItemType.Armor | ItemType.Helm | ItemType.Gloves | ItemType.Boots | ItemType.Sword | ItemType.Shield | ItemType.Axe | ItemType.Mantle | ItemType.Dagger)))
        {
            int count   = getEquipCount(itemType);
            if (count > 0)
            {
                // Uses the first equipped slot that findEquipedItemByType reports; a locked slot
                // blocks the unequip, and then the result stays false.
                int unequipIndex    = findEquipedItemByType(itemType);
                if (unequipIndex >= 0 
                    && slotItems[unequipIndex].isLock == false)
                {
                    slotItems[unequipIndex].isEquip = false;
                    isTryed                       = true;
                }
            }
        }

        return isTryed;
    }

    /// <summary>
    /// Returns the index of the first equipped slot whose type passes checkItemType, or -1 when
    /// there is none or no instance exists.
    /// </summary>
    public static int findEquipedItemByType(ItemType itemType)
    {
        int result = -1;
        if (null != _instance)
        {
            for (int i = 0; i < _instance.slotItems.Length; i++)
            {
                if (_instance.slotItems[i].isEquip 
                    && CommonHelper.checkItemType(_instance.slotItems[i].getItemType(), itemType))
                {
                    result = i;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Counts slots whose name matches exactly; slots with empty names are skipped, so a null or
    /// empty argument counts 0.
    /// </summary>
    public static int checkItemByName(string itemName)
    {
        int ret = 0;
        if (null != _instance)
        {
            for (int i = 0; i < _instance.slotItems.Length; i++)
            {
                if ((string.IsNullOrEmpty(_instance.slotItems[i].itemName) == false)
                    && _instance.slotItems[i].itemName == itemName)
                {
                    ret++;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Same match rule as checkItemByName, but returns the first matching index or -1.
    /// </summary>
    public static int getItemByName(string itemName)
    {
        int ret = -1;
        if (null != _instance)
        {
            for (int i = 0; i < _instance.slotItems.Length; i++)
            {
                if ((string.IsNullOrEmpty(_instance.slotItems[i].itemName) == false)
                    && _instance.slotItems[i].itemName == itemName)
                {
                    ret = i;
                    break;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the full name of the first slot whose name starts with the given text, or
    /// string.Empty if none does.
    /// </summary>
    public static string checkItemByNameStartsWith(string itemNameStart)
    {
        string result = string.Empty;
        if (null != _instance)
        {
            for (int i = 0; i < _instance.slotItems.Length; i++)
            {
                if (string.IsNullOrEmpty(_instance.slotItems[i].itemName) == false
                    && CommonHelper.stringStartsWith(_instance.slotItems[i].itemName, itemNameStart))
                {
                    result  = _instance.slotItems[i].itemName;
                    break;
                }
            }
        }

        return result;
    }

    public static ItemController getSlot(int slotIndex)
    {
        ItemController  sc      = null;
        if (null != _instance)
        {
            // No range check here, so an index outside the array throws.
            sc  = _instance.slotItems[slotIndex];
        }

        return sc;
    }

    /// <summary>
    /// Picks an unused Puppet slot; one named "Princess" wins at once, otherwise the last unused
    /// puppet seen is kept. With unused puppets at 2 and 5 the result is 5, but if slot 2 is
    /// "Princess" the result is 2.
    /// </summary>
    public static int getPuppetScapegoat()
    {
        int result  = -1;
        if (null != _instance)
        {
            for (int i = 0; i < _instance.slotItems.Length; i++)
            {
                if (_instance.slotItems[i].isUse == false
                    && CommonHelper.checkItemType(_instance.slotItems[i].getItemType(), ItemType.Puppet))
                {
                    if (_instance.slotItems[i].itemName == "Princess")
                    {
                        result  = i;
                        break;
                    }
                    else
                    {
                        result  = i;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Removes the first match, or every match when multiple is true, and returns true if any slot
    /// matched by name.
    /// </summary>
    public static bool removeItem(string itemName, bool multiple)
    {
        bool result = false;
        if (null != _instance)
        {
            for (int i = 0; i < _instance.slotItems.Length; i++)
            {
                if ((string.IsNullOrEmpty(_instance.slotItems[i].itemName) == false)
                    && _instance.slotItems[i].itemName == itemName)
                {
                    removeItem(i);
                    result  = true;
                    if (multiple == false)
                        break;
                }
            }
        }

        return result;
    }

    public static void removeItem(int slotIndex)
    {
        // Only the upper bound is checked, so slotIndex must not be negative; a slot with an empty
        // itemID is left as it is.
        if (_instance.slotItems.Length > slotIndex && string.IsNullOrEmpty(_instance.slotItems[slotIndex].itemID) == false)
        {
            _instance.slotItems[slotIndex].unload();
        }
    }

    public static int getSellPrice(int slotIndex)
    {
        int result  = -1;
        // Gives -1 for an empty slot or an index past the end.
        if (_instance.slotItems.Length > slotIndex && string.IsNullOrEmpty(_instance.slotItems[slotIndex].itemID) == false)
        {
            result  = _instance.slotItems[slotIndex].itemSellPrice;
        }

        return result;
    }

    /// <summary>
    /// The caller's arrays must be at least slotItems.Length long. With isExcludeUsing set, slots
    /// marked isUse are reported as empty, unequipped and unlocked.
    /// </summary>
    public static void getInventoryItems(bool isExcludeUsing, ref string[] itemIDs, ref bool[] equips, ref bool[] locks)
    {
        for(int i = 0; i < _instance.slotItems.Length; ++i)
        {
            if (isExcludeUsing && instance.slotItems[i].isUse == true)
            {
                itemIDs[i]  = string.Empty;
                equips[i]      = false;
                locks[i]    = false;
            }
            else
            {
                itemIDs[i]         = instance.slotItems[i].itemID;
                equips[i]          = instance.slotItems[i].isEquip;
                locks[i]        = instance.slotItems[i].isLock;
            }
        }
    }

    /// <summary>
    /// Unloads every slot marked isUse.
    /// </summary>
    public static void removeAllUsingItems()
    {
        for (int i = 0; i < _instance.slotItems.Length; i++)
        {
            if (instance.slotItems[i].isUse == true)
            {
                removeItem(i);
            }
        }
    }

    /// <summary>
    /// Loads the item into the first empty slot with both load flags false, and returns false when
    /// no slot is free.
    /// </summary>
    public static bool itemEnterEmptySlot(string itemID)
    {
        bool result = false;

        int emptySlotIndex  = getEmptySlotIndex();
        if (emptySlotIndex >= 0)
        {
            instance.slotItems[emptySlotIndex].load(itemID, false, false);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// A slot counts as empty when its itemID is null or empty; -1 means the inventory is full.
    /// </summary>
    public static int getEmptySlotIndex()
    {
        for (int i = 0; i < _instance.slotItems.Length; i++)
        {
            if (string.IsNullOrEmpty(instance.slotItems[i].itemID) == true)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Highlights the given slot and clears all the others; with isSelect false, or an index
    /// outside the array, every slot is cleared, which is how unselectInventorySlot works.
    /// </summary>
    public static void selectInventorySlot(int slotIndex, bool isSelect)
    {
        if (null != _instance)
        {
            for (int i = 0; i < _instance.slotItems.Length; i++)
            {
                _instance.slotItems[i].setSlotSelected(isSelect && i == slotIndex);
            }
        }
    }

    public static void unselectInventorySlot()
    {
        selectInventorySlot(-1, false);
    }

    /// <summary>
    /// Swaps the slot with its neighbour and wraps at the ends; with 10 slots, moving forward from
    /// 9 goes to 0 and moving back from 0 goes to 9. Returns the new index of the moved item.
    /// </summary>
    public static int moveSlotItem(int targetIndex, bool isForward)
    {
        int result  = -1;

        if (isForward)
        {
            if (targetIndex < _instance.slotItems.Length - 1)
            {
                result  = targetIndex + 1;
            }
            else
            {
                result  = 0;
            }
        }
        else
        {
            if (targetIndex > 0)
            {
                result  = targetIndex - 1;
            }
            else
            {
                result  = _instance.slotItems.Length - 1;
            }
        }

        if (result >= 0)
        {
            ItemController thisInfo = _instance.slotItems[targetIndex];
            ItemController targetInfo = _instance.slotItems[result];

            // The array entries and the slotIndex fields are swapped together, so that each
            // controller's stored index keeps matching its array position.
            targetInfo.slotIndex    = targetIndex;
            thisInfo.slotIndex      = result;

            _instance.slotItems[result]         = thisInfo;
            _instance.slotItems[targetIndex]    = targetInfo;

            // Both parents are read before either re-parent, then exchanged; with
            // worldPositionStays false each item takes the other slot's place under its new
            // parent.
            Transform thisParent    = targetInfo.transform.parent;
            Transform targetParent  = thisInfo.transform.parent;

            targetInfo.transform.SetParent(targetParent, false);
            thisInfo.transform.SetParent(thisParent, false);
        }

        return result;
    }

    /// <summary>
    /// Works the same way as itemEnterEmptySlot.
    /// </summary>
    public static bool addItem(string itemID)
    {
        bool result = false;

        int emptySlotIndex = getEmptySlotIndex();
        if (emptySlotIndex >= 0)
        {
            _instance.slotItems[emptySlotIndex].load(itemID, false, false);
            result = true;
        }

        return result;
    }

    public static bool checkItems(ItemCheckDataSet[] orIDs, ItemCheckDataSet[] andIDs)
    {
        bool result = false;
        // With both lists null or empty the check passes; otherwise both must pass, and an empty
        // list on one side counts as passed.
        if ((orIDs != null && orIDs.Length > 0) || (andIDs != null && andIDs.Length > 0))
        {
            result  = orCheckItems(orIDs) && andCheckItems(andIDs);
        }
        else
        {
            result  = true;
        }

        return result;
    }

    private static bool orCheckItems(ItemCheckDataSet[] ids)
    {
        bool result = false;
        if (ids != null && ids.Length > 0)
        {
            int checkLen = ids.Length;
            if (checkLen > 0)
            {
                foreach (ItemCheckDataSet id in ids)
                {
                    // An entry matches when possession equals the expected state, so isPossession
                    // false asks that the item be absent; one match is enough.
                    if (checkItem(id.itemName) == id.isPossession)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }
        else
        {
            result  =  true;
        }

        return result;
    }

    private static bool andCheckItems(ItemCheckDataSet[] ids)
    {
        bool result = true;
        if (ids != null && ids.Length > 0)
        {
            foreach (ItemCheckDataSet id in ids)
            {
                // Every entry must match its expected possession state.
                if (checkItem(id.itemName) != id.isPossession)
                {
                    result = false;
                    break;
                }
            }
        }

        return result;
    }

    public static bool checkItem(string itemName)
    {
        return (checkItemByName(itemName) > 0);
    }

    /// <summary>
    /// Unlike the overload above, a null array gives false while an empty one gives true; every
    /// name listed must be held.
    /// </summary>
    public static bool andCheckItems(ItemIDSet[] ids)
    {
        bool result = true;
        if (ids != null)
        {
            int checkLen = ids.Length;
            if (checkLen > 0)
            {
                foreach (ItemIDSet id in ids)
                {
                    if (checkItem(id.itemName) == false)
                    {
                        result = false;
                        break;
                    }
                }
            }
        }
        else
        {
            result = false;
        }

        return result;
    }

    public static bool removeItems(ItemRemoveDataSet[] ids)
    {
        bool result = false;
        if (ids != null && ids.Length > 0)
        {
            foreach (ItemRemoveDataSet id in ids)
            {
                // Goes through every entry without stopping early, and returns true if at least
                // one of them removed something.
                if (removeItem(id.itemName, id.isMultiple) == true)
                {
                    result = true;
                }
            }
        }
        return result;
    }
}
}
