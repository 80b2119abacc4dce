/*
 * Registers each serialized popup page with the page controller under the enum at the same index,
 * skipping entries marked INVALID.
 */
using UnityEngine;

public class PageRegister : MonoBehaviour
{
    [SerializeField]
    AssetBundleLinkProperty[] popupPages;
    [SerializeField]
    PageEnum[] panelEnums;

    void Awake()
    {
        for (int i=0,l=popupPages.Length; i<l; i++)
        {
            if (panelEnums[i] == PageEnum.INVALID)
                continue;

            Singleton<PageController>.GetInstance().registerPage(panelEnums[i], popupPages[i]);
        }
    }
}
