/*
 * Lets other code switch the LAppModelProxy on the same GameObject between the json paths in
 * m_Live2dJsonPaths, and trigger the happy and sad motions on it.
 */
using UnityEngine;

public class TestChangeCharacotrSkin : MonoBehaviour
{
    public string[] m_Live2dJsonPaths;

    LAppModelProxy m_Live2dAppModel;

    int m_number;

    // Use this for initialization
    void Start()
    {
        m_number = 0;
        if (m_Live2dAppModel == null)
        {
            m_Live2dAppModel = this.gameObject.GetComponent<LAppModelProxy>();
        }
    }
    

    /// <summary>
    /// 动画触发
    /// </summary>
    public void SetHappyMotionToAvatar()
    {
        m_Live2dAppModel.StartRandomMotion("happy", (int)MotionPriority.PRIORITY_NORMAL);
    }
    public void SetSadMotionToAvatar()
    {
        // The sad motion uses the forced priority, unlike the happy motion.
        m_Live2dAppModel.StartRandomMotion("sad", (int)MotionPriority.PRIORITY_FORCE);
    }
    public void ChangeLive2dAvatar()
    {
        if (m_Live2dJsonPaths.Length == 0)
        {
            Debug.LogError("_error : There is no json path in array!");
            return;
        }

        // The counter grows before the modulo, so with three paths the calls load index 1, then 2,
        // then 0; with a single path every call reloads index 0.
        m_number++;
        int jsoID = m_number % m_Live2dJsonPaths.Length;
        m_Live2dAppModel.ChangeTheModel(m_Live2dJsonPaths[jsoID]);
    }
}
