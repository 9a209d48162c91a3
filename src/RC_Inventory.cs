using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of item stacks. Ids match exactly, so StoreTest's uppercased ids need uppercase entries.
/// </summary>
public class RC_Inventory : MonoBehaviour
{
    [System.Serializable]
    public class Item
    {
        public string id;
        public int count;
    }

    public List<Item> items = new List<Item>();

    Item FindItem(string id)
    {
        foreach (Item item in items)
        {
            if (item.id == id)
                return item;
        }
        return null;
    }

    public bool HasItemCount(string id, int count)
    {
        Item item = FindItem(id);
        return item != null && item.count >= count;
    }

    /// <summary>
    /// Returns false and leaves the count as it is when there are fewer than count.
    /// </summary>
    public bool RemoveItem(string id, int count)
    {
        if (!HasItemCount(id, count))
            return false;

        FindItem(id).count -= count;
        return true;
    }
}
