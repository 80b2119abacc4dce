/*
 * Keeps one pooled child GameObject for each element of an assigned data list, created from prefab
 * and parented under this object, and tracks one selected item. rebuildItems reuses children by
 * index, creates new ones as needed, hides surplus ones, and lets callers fill each item through
 * onItemCreated. A click on an item's Button goes through _inner_item_click, which asks
 * onItemClick for permission and then updates selection, setting SelectionStatus components and
 * raising onItemSelectChanged. Awake removes every design-time child except deco before any items
 * exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ListPanel : MonoBehaviourUICheckable
{
    /// <summary>
    /// The return value decides whether the click may change the selection. bConfirm is true when
    /// the clicked item is already the selected one.
    /// </summary>
    public delegate bool ItemClickCallback(object itemData, GameObject item, bool bConfirm);
    public delegate void ItemCreatedCallback(object itemData, GameObject item);
    public delegate void ItemSelectChanged(object itemData, GameObject item);

    public event ItemClickCallback onItemClick;
    public event ItemCreatedCallback onItemCreated;
    public event ItemSelectChanged onItemSelectChanged;


    public GameObject prefab;
    public GameObject deco;
    public GameObject firstAdd;
    public GameObject lastAdd;

    private IList m_dataList;
    private List<GameObject> m_items;
    private GameObject m_currentSelectedItem;
    private object m_currentSelectedData;

    /// <summary>
    /// Reports whether prefab is assigned and carries a component of type T.
    /// </summary>
    public bool checkPrefab<T>() where T : Component
    {
        if ( (prefab != null) && (prefab.GetComponent<T>() != null))
        {
            return true;
        }
        return false;
    }

    void Awake ()
    {

        Transform self = GetComponent<Transform>();
		// Every child other than deco is destroyed, leaving only deco before generated items are
		// added.
		for (int i = self.childCount - 1; i >= 0; i--)
        {
            GameObject child = self.GetChild (i).gameObject;
            if (child != deco) GameObject.Destroy(child);
        }
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    void OnEnable()
	{
	}

    void OnDisable()
    {
    }

    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {        
        // Validation requires a LayoutGroup on this object and a valid prefab.
        uiCheck.hasComponent<LayoutGroup>("LayoutGroup [Horiz, Vertical, Grid etc.]").and(checkUI(prefab), "Prefab");
        return uiCheck;
    }

    /// <summary>
    /// The check compares by reference, so passing the same list instance again does not rebuild.
    /// After changing the list in place, call rebuildItems directly.
    /// </summary>
    public void setDataList<T>(List<T> dataList)
    {
        if(m_dataList != dataList)
        {
            m_dataList = dataList;
            rebuildItems();
        }
    }

    public void setSelectedItem(int idx)
    {
        // Indices outside the current item count are ignored.
        if(idx >= 0 && idx < m_items.Count)
        {
            setSelectedItem(m_items[idx], m_dataList[idx]);
        }
    }

    /// <summary>
    /// Matches by reference against the data list and selects the first match. Data that is not in
    /// the list leaves the selection unchanged.
    /// </summary>
    public void setSelectedData(object data)
    {
        if (data == null)
        {
            setSelectedItem(null, null);            
        }
        for (int i = 0; i < m_dataList.Count; i++)
        {
            if (data == m_dataList[i])
            {
                setSelectedItem(m_items[i], data);
                break;
            }
        }
    }

    /// <summary>
    /// A null item forces data to null, so the selection is either a full pair or nothing. Nothing
    /// happens unless the item or data differ from the current pair. Otherwise the old item's
    /// SelectionStatus is cleared, the new pair is stored, the new item's status is set, and
    /// onItemSelectChanged is raised.
    /// </summary>
    void setSelectedItem(GameObject item, object data)
    {        
        if(item == null)
        {
            data = null;
        }
        if(m_currentSelectedItem != item || m_currentSelectedData != data)
        {                                                                              
            //取消选择之前的
            if(m_currentSelectedItem != null)
            {                
                SelectionStatus status = m_currentSelectedItem.GetComponent<SelectionStatus>();
                if(status!=null)
                {
                    status.SetSelected(false);
                }
            }

            //设置新的Item
            m_currentSelectedData = data;
            m_currentSelectedItem = item;

            //更新选择状态
            if(m_currentSelectedItem != null)
            {
                SelectionStatus status = m_currentSelectedItem.GetComponent<SelectionStatus>();
                if (status != null)
                {
                    status.SetSelected(true);
                }
            }

            if(onItemSelectChanged != null)
            {
                onItemSelectChanged(data, item);
            }
        }
    }

    public object selectedData
    {
        get { return m_currentSelectedData; }
    }


    /// <summary>
    /// 根据dataList内容刷新所有的item
    /// </summary>
    public void rebuildItems(bool keepSelectLastData = true)
    {
        // Selection is remembered by data reference, so it can be restored onto whichever pooled
        // item now holds the same object.
        object lastSelectedData = m_currentSelectedData;
        GameObject lastSelectedItem = null;

        if (m_items == null)
        {
            m_items = new List<GameObject>();
        }


        int dataCount = m_dataList != null? m_dataList.Count : 0 ;

        //遍历，构建（更新）GameObjects
        for (int dataIdx = 0; dataIdx < dataCount; dataIdx++)
        {
            GameObject item = null;
            //构建新的GameObject
            if (m_items.Count <= dataIdx)
            {
                m_items.Add(GameObject.Instantiate(prefab));
            }
            if (m_items[dataIdx] == null)
            {
                m_items[dataIdx] = GameObject.Instantiate(prefab);
            }
            

            //找到对应的对象
            item = m_items[dataIdx];
            // Each reused item is re-parented and reactivated, because an earlier rebuild with
            // fewer elements may have hidden it.
            BasicFunc.SetParent(item, gameObject);
            item.SetActive(true);
            object curData = m_dataList[dataIdx];


            //刷新item
            if (onItemCreated != null)
            {
                onItemCreated(curData, item);
            }

            //注册事件
            registerItemEvents(item, curData);

            //更新选择信息
            if (lastSelectedData !=null && curData == lastSelectedData)
            {
                lastSelectedItem = item;
            }

            //强制重新刷新itemStatus
            SelectionStatus selectionStatus = item.GetComponent<SelectionStatus>();
            // Every item is first reset to unselected; the remembered item is marked again after
            // the loop.
            if (selectionStatus != null)
            {
                selectionStatus.SetSelected(false);
            }

        }



        //重连之前的选择项
        if(keepSelectLastData)
        {
            // If the previous data is no longer in the list, lastSelectedItem stays null, so the
            // selection is cleared and onItemSelectChanged fires with nulls. The status is set
            // again below because setSelectedItem does nothing when the pair is unchanged, which
            // would otherwise leave the item unselected after the reset above.
            setSelectedItem(lastSelectedItem, lastSelectedData);

            if (m_currentSelectedItem != null)
            {
                SelectionStatus status = m_currentSelectedItem.GetComponent<SelectionStatus>();
                if (status != null)
                {
                    status.SetSelected(true);
                }
            }
        }

        //调整m_items的长度
        for (int dataIdx = dataCount; dataIdx < m_items.Count; dataIdx++)
        {
            // Surplus items are hidden and their click listeners removed rather than destroyed, so
            // a later rebuild can reuse them. The implicit bool check skips destroyed entries.
            if (m_items[dataIdx])
            {
                m_items[dataIdx].SetActive(false);
                removeItemEvents(m_items[dataIdx]);
            }

        }

    }


    /// <summary>
    /// 更新数据列表所有数据，但不刷新GameObject数量和选择状态
    /// 仅在Item存在的情况下有效
    /// </summary>
    public void updateAllData()
    {
        // This expects m_items to hold at least as many items as the data list, which holds once
        // rebuildItems has run since the list last grew. Only onItemCreated is invoked again.
        for (int i = 0; i < m_dataList.Count; i++)
        {
            GameObject item = m_items[i];
            object data = m_dataList[i];
            if(onItemCreated != null)
            {
                onItemCreated(data, item);
            }
        }
    }


    void registerItemEvents(GameObject item, object data)
    {
        Button button = item.GetComponent<Button>();
        if (button != null)
        {
            // Existing listeners are removed first, so a reused item reports only its current
            // data.
            button.onClick.RemoveAllListeners();
            BasicFunc.AddButtonClickEvent(button, () => _inner_item_click(data, item), null);
        }
    }

    private void _inner_item_click(object data, GameObject item)
    {      

        // A click counts as confirmed only when this exact item and data are already selected, as
        // with a second click on the same entry.
        bool bConfirmed = (data != null) && (item != null)  && (m_currentSelectedData == data) && (m_currentSelectedItem == item);

        // With no onItemClick subscriber, every click selects. With several subscribers, the last
        // handler's return value decides, as usual for multicast delegates.
        if (onItemClick == null || onItemClick(data, item, bConfirmed))//正常选择，只有使用者允许的时候才可以
        {
            setSelectedItem(item, data);            
        }
    }

    void removeItemEvents(GameObject item)
    {
        Button button = item.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
        }
    }
}
