/*
 * Caches the three canvases found by tag and re-finds them lazily. The constructor registers
 * OnSceneChanged for the SceneChanged signal, which only marks the cache stale, and the next
 * getter call runs the tag searches again. Between scene changes, getter calls reuse the stored
 * objects without searching.
 */
using UnityEngine;

/// <summary>
/// キャンバス管理クラス
/// </summary>
public class CanvasManager : Singleton<CanvasManager>
{
    private GameObject normalCanvas;    //!< 通常画面用キャンバス
    private GameObject popupCanvas;     //!< ポップアップ用キャンバス
    private GameObject topCanvas;       //!< トップ画面用キャンバス

    /// <summary>
    /// Starts true, so no search happens until the first getter call.
    /// </summary>
    private bool canvasDirty = true;    //!< キャンバスの状態が古い場合にtrue

    /// <summary>
    /// コンストラクタ
    /// </summary>
    protected CanvasManager()
    {
        EventManager.RegisterEvent(this, EventSignal.SceneChanged, OnSceneChanged);
    }

    /// <summary>
    /// 通常キャンバスを取得
    /// </summary>
    /// <returns>通常画面用キャンバス</returns>
    public GameObject GetCanvas()
    {
        CheckCanvas();
        return normalCanvas;
    }

    /// <summary>
    /// ポップアップキャンバスを取得
    /// </summary>
    /// <returns>ポップアップ用キャンバス</returns>
    public GameObject GetPopupCanvas()
    {
        CheckCanvas();
        return popupCanvas;
    }

    /// <summary>
    /// トップキャンバスを取得
    /// </summary>
    /// <returns>トップ画面用キャンバス</returns>
    public GameObject GetTopCanvas()
    {
        CheckCanvas();
        return topCanvas;
    }

    /// <summary>
    /// シーン切り替え時に呼ばれる。
    /// その後キャンバス情報を取得しなおす
    /// </summary>
    /// <param name="obj">シーン</param>
    void OnSceneChanged(BaseObject obj)
    {
        canvasDirty = true;
    }

    /// <summary>
    /// キャンバスの状態をチェックする
    /// </summary>
    void CheckCanvas()
    {
        if (canvasDirty)
        {
            normalCanvas = GameObject.FindGameObjectWithTag("MainCanvas");
            popupCanvas = GameObject.FindGameObjectWithTag("PopupCanvas");
            topCanvas = GameObject.FindGameObjectWithTag("TopCanvas");
            // Cleared even when a search found nothing, so a null canvas stays cached until the
            // next scene change; FindGameObjectWithTag returns null when no active object carries
            // the tag.
            canvasDirty = false;
        }
    }
}
