/*
 * Sets up a scene from inspector data. Awake confirms the app mode and registers each page prefab
 * under its PageEnum. Start then announces SceneInitStart and opens the first pages. Unity runs
 * Awake before Start on the same object, so the pages are registered before the transfer asks for
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JDC
{
    public class SceneInit : MonoBehaviour
    {
        [SerializeField]
        private PageEnum startPage;
        [SerializeField]
        private AppMode appMode;
        [SerializeField]
        private AssetBundleLinkProperty[] panelPrefabs;
        [SerializeField]
        private PageEnum[] panelEnums;
        
        void Awake()
        {
            AppModeManager.GetInstance().ConfirmMode(appMode);

            // The two arrays are paired by index. A length mismatch logs an error and registers no
            // page at all.
            if (panelPrefabs.Length != panelEnums.Length)
            {
                Debug.LogError("panel enum's count != panel prefab's count");
                return;
            }
            for (int i = 0, iMax = panelPrefabs.Length; i < iMax; ++i)
            {
                // A None slot leaves its prefab unregistered without breaking the index pairing of
                // later entries.
                if (panelEnums[i] == PageEnum.None)
                {
                    continue;
                }
                PageController.GetInstance().registerPage(panelEnums[i], panelPrefabs[i]);
            }
        }

        void Start()
        {
			EventManager.GetInstance().SendEvent(EventSignal.SceneInitStart, null);
            initScene();
        }

        private void initScene()
        {
             // The mode manager's pages after a mode change take precedence. startPage is used
             // only when that list is empty.
             var pageNeedChange = AppModeManager.GetInstance().GetInitPageAfterChangeMode();

            if (pageNeedChange.Count == 0)
            {
                pageNeedChange.Add(startPage);
            }
  
            PageController.GetInstance().transferToNewPage(pageNeedChange);            
        }
        /// <summary>
        /// Does nothing when there is no canvas; otherwise it loads the prefab by its relative path
        /// and parents a new instance under the canvas.
        /// </summary>
        private void AddPrefab(AssetBundleLinkProperty asset)
        {
            GameObject canvas = CanvasManager.GetInstance().GetCanvas();
            if (canvas == null)
            {
                return;
            }
            GameObject prefab = ResourceManager.GetInstance().LoadResource<GameObject>(asset.relativePath);
            GameObject go = GameObject.Instantiate<GameObject>(prefab);
            BasicFunc.SetParent(go, canvas);
        }
    }
}
