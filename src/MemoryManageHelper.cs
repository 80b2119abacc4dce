/*
 * Subscribes to scene-change, game-end and page-transfer events when constructed. Only the
 * page-transfer handler does work, asking AssetManager to unload the bundles it allows to be
 * unloaded before each page change; the other handlers do nothing.
 */
using MMTDefine;
using UnityEngine;

public class MemoryManageHelper : Singleton<MemoryManageHelper> {

    protected MemoryManageHelper() {
        EventManager.RegisterEvent(this, EventSignal.BeforeSceneChanged, BeforeSceneChanged);
        EventManager.RegisterEvent(this, EventSignal.DanceGameEnd, OnDanceGameEnd);
        EventManager.RegisterEvent(this, EventSignal.TouchGameEnd, OnTouchGameEnd);
        EventManager.RegisterEvent(this, EventSignal.BeforePageTransfered, BeforePageTransfered);
    }

    private void BeforeSceneChanged(BaseObject obj)
    {
        
    }

    private void OnDanceGameEnd(BaseObject obj)
    {

    }
    private void OnTouchGameEnd(BaseObject obj)
    {
        
    }

    private void BeforePageTransfered(BaseObject obj)
    {
        AssetManager.GetInstance().UnloadUnloadingAllowedBundles();
    }
}
