/*
 * Generic scroll list that clones a row prefab under a ScrollRect's content, stacks the rows at
 * fixed offsets, and keeps their Item components for lookup and selection. Subclasses choose each
 * row's value and label by overriding InitList and calling CreateListItem. Every row's change
 * event is forwarded to one list-level event, and SelectedList gathers the values of the ticked
 * rows. ClearList and InitList do nothing while the ScrollRect has no content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ListBehaviour<T> : MonoBehaviour where T : class
{
    [SerializeField]
    protected GameObject m_ItemPrefab;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnSelectionChanged = new UnityEngine.Events.UnityEvent();

    /// <summary>
    /// Read once from the prefab in Awake; it stays 0 if the prefab has no RectTransform, which
    /// stacks every row at the same spot.
    /// </summary>
    protected float m_RowHeight;

    protected List<Item> m_Items = new List<Item>();
    protected ScrollRect m_ScrollRect;

    public GameObject ItemPrefab => m_ItemPrefab;

    /// <summary>
    /// Returns the Value of each ticked row in list order, not the row indices.
    /// </summary>
    public int[] SelectedList
    {
        get
        {
            List<int> selectedItems = new List<int>();
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (m_Items[i].Selected)
                {
                    selectedItems.Add(m_Items[i].Value);
                }
            }
            return selectedItems.ToArray();
        }
    }

    private void Awake()
    {
        m_ScrollRect = GetComponent<ScrollRect>();
        if (null != m_ItemPrefab)
        {
            if (m_ItemPrefab.TryGetComponent(out RectTransform itemRectTransform))
            {
                m_RowHeight = itemRectTransform.rect.height;
            }
        }
    }

    public void ClearList()
    {
        if (null != m_ScrollRect && null != m_ScrollRect.content)
        {
            for (int i = 0; i < m_ScrollRect.content.childCount; ++i)
            {
                // Destroy is deferred to the end of the frame, so childCount does not shrink
                // during the loop and every child is visited.
                Destroy(m_ScrollRect.content.GetChild(i).gameObject);
            }
            // The tracked items are reset only when content exists, matching the guard above.
            m_Items = new List<Item>();
        }
    }

    /// <summary>
    /// Uses each element's position as both row index and value, and its ToString as the label; a
    /// null array throws on Length.
    /// </summary>
    public virtual void InitList(in T[] p_DataList)
    {
        if (null != m_ScrollRect && null != m_ScrollRect.content)
        {
            for (int i = 0; i < p_DataList.Length; ++i)
            {
                CreateListItem(i, i, p_DataList[i].ToString());
            }
        }
    }

    protected void CreateListItem(int p_Index, int p_ItemValue, string p_ItemName)
    {
        // The clone is made without a parent and placed under the content below, so its local
        // transform is reset after reparenting.
        GameObject item = Instantiate(m_ItemPrefab);
        item.name = p_ItemName;

        if (item.TryGetComponent(out RectTransform itemRectTransform))
        {
            itemRectTransform.SetParent(m_ScrollRect.content);
            itemRectTransform.localScale = Vector3.one;
            itemRectTransform.localRotation = Quaternion.identity;
            itemRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_ScrollRect.content.rect.width);
            itemRectTransform.anchoredPosition = Vector2.zero;
            // Row i sits at y = -i * row height; for example, with 40-unit rows, index 3 lands at
            // y -120.
            itemRectTransform.localPosition = new Vector3(itemRectTransform.localPosition.x, -p_Index * m_RowHeight, itemRectTransform.localPosition.z);
        }

        // A prefab without an Item component still shows a row, but that row is not tracked,
        // searched or counted in SelectedList.
        if (item.TryGetComponent(out Item itemSC))
        {
            itemSC.Name = p_ItemName;
            itemSC.Value = p_ItemValue;
            // Every row change raises the one list-level event, so listeners cannot tell which row
            // changed.
            itemSC.OnSelectedChanged.AddListener(() =>
            {
                if (null != m_OnSelectionChanged) m_OnSelectionChanged.Invoke();
            });
            m_Items.Add(itemSC);
        }
    }

    /// <summary>
    /// Returns the list index of the first row whose label equals the text, or -1; a null search
    /// string throws on Equals.
    /// </summary>
    public int FindItemByName(string p_NameToSearch)
    {
        if (null != m_Items)
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (p_NameToSearch.Equals(m_Items[i].Name))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the list index (not the Value) of the first row with that value, or -1.
    /// </summary>
    public int FindItemByValue(int p_ValueToSearch)
    {
        if (null != m_Items)
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (p_ValueToSearch.Equals(m_Items[i].Value))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public void SetSelectedAll(bool p_SelectedValue)
    {
        if (null != m_Items)
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                SetSelected(i, p_SelectedValue);
            }
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored; selection is set without raising any change event.
    /// </summary>
    public void SetSelected(int p_Index, bool p_SelectedValue)
    {
        if (null != m_Items && 0 <= p_Index && p_Index < m_Items.Count)
        {
            m_Items[p_Index].Selected = p_SelectedValue;
        }
    }
}
