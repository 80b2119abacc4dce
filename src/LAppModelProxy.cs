/*
 * Binds one LAppModel to a GameObject and drives it each frame. ChangeTheModel creates the model,
 * registers this proxy with LAppLive2DManager and loads the model files from streaming assets.
 * Update advances the model and draws it in render mode 1, while OnRenderObject draws it in render
 * mode 0; both do nothing until SetVisible(true) has been called and a model exists. Motion
 * requests are passed on to the model, either at once or after a delay run by a coroutine. When
 * low quality is needed and m_shotScreen is set, a coroutine forces the idle motion, calls
 * m_LowQualityFunc at a later frame end, then hides the model.
 */
using UnityEngine;
using System;
using System.Collections;


[ExecuteInEditMode]
public class LAppModelProxy : MonoBehaviour
{
    //模型所在路径
    public string path = string.Empty;

    public int sceneNo;

    public delegate void DoSomethihg();

    public DoSomethihg m_LowQualityFunc;

    public bool m_shotScreen;

    //模型
    LAppModel model;

    // 模型是否可见
    bool isVisible;

    void Awake()
    {    
    }

    void OnRenderObject()
    {
        // isVisible starts false, so nothing is drawn before SetVisible(true).
        if (!isVisible) return;
        if (model == null)
        {
            return;
        }
        //根据LAppModel中的设置选择用何种方式渲染模型
        if (model.GetLive2DModelUnity().getRenderMode() == 0)
        {
            model.GetLive2DModelUnity().setCulling(false);
            model.Draw();
        }

        if (LAppDefine.DEBUG_DRAW_HIT_AREA)
        {
            model.DrawHitArea();
        }

        // The component also runs in the editor through ExecuteInEditMode, so the coroutine is
        // started only in play mode.
        if (Application.isPlaying)
        {
            if (Singleton<DeviceManager>.GetInstance().NeedLowQuality && m_LowQualityFunc != null && m_shotScreen)
            {
                StartCoroutine(IDoLowQualityFunctionOnFrameEnd());
            }
        }
    }

    void Update()
    {
        if (!isVisible) return;
        if (model == null) return;
        //显示状态下确保模型进行更新
        model.Update();
        if (model.GetLive2DModelUnity().getRenderMode() == 1)
        {
            model.Draw();
        }
    }
    public LAppModel GetModel()
    {
        return model;
    }
    public void SetVisible(bool isVisible)
    {
        this.isVisible = isVisible;
    }
    public bool GetVisible()
    {
        return this.isVisible;
    }

    public void ResetAudioSource()
    {
        AudioSource[] audios = this.gameObject.GetComponents<AudioSource>();
        foreach (AudioSource audio in audios)
        {
            GameObject.Destroy(audio);
        }
    }

    public void ChangeTheModel(string _path)
    {
        // An empty path is ignored and keeps the current model.
        if (_path == string.Empty) return;
        // A proxy that already holds a model is removed from the manager before it is added again
        // for the new model.
        if (model != null)
        {
            LAppLive2DManager.Instance.RemoveModel(this);
        }
        model = new LAppModel(this);
        LAppLive2DManager.Instance.AddModel(this);
        //如果既有资源中没有找到，从流媒体中加载
        this.path = _path;
        String filename = Live2DFileManager.getFilename(path);
        String dir = Live2DFileManager.getDirName(path);
        if (LAppDefine.DEBUG_LOG) Debug.Log("Load " + dir + "  filename:" + filename);
        model.LoadFromStreamingAssets(dir, filename);
    }

    public void StartRandomMotion(string name, int priority)
    {
        if (model == null) return;
        model.StartRandomMotion(name, priority);
    }

    public void StartRandomMotionDelay(float timeDelay, string name, int priority)
    {
        if (model == null) return;

        DelayPriorityStruct _DelayInfo = new DelayPriorityStruct();
        _DelayInfo.delayTime = timeDelay;
        _DelayInfo.name = name;
        _DelayInfo.priority = priority;
        // The string form of StartCoroutine passes a single argument, so the delay, name and
        // priority travel together in one struct.
        StartCoroutine("IStartRandomAnimation", _DelayInfo);
    }

    /// <summary>
    /// 动作监控开关
    /// </summary>
    /// <param name="_trigger"></param>
    public void SetBlockTouchAction(bool _trigger)
    {
        if (model == null) return;
        model.SetBlockTouchAction(_trigger);
    }

    struct DelayPriorityStruct
    {
        public float delayTime;
        public string name;
        public int priority;
    }

    IEnumerator IStartRandomAnimation(DelayPriorityStruct _DelayInfo)
    {
        yield return new WaitForSeconds(_DelayInfo.delayTime);
        // This repeats the null check, so the delayed motion is dropped if no model exists when
        // the wait ends.
        StartRandomMotion(_DelayInfo.name, _DelayInfo.priority);
        yield return 0;
    }

    IEnumerator IDoLowQualityFunctionOnFrameEnd()
    {
       // Waiting for the end of the frame lets the current frame finish rendering before the idle
       // motion is forced.
       yield return new WaitForEndOfFrame();
       StartRandomMotion("idle", (int)MotionPriority.PRIORITY_FORCE);
       yield return new WaitForEndOfFrame();
       m_LowQualityFunc();
       // Hiding the model stops further updates and draws until SetVisible(true) is called again.
       isVisible = false;
       yield return null;
    }

    // 在模型销毁时，主动移除这个人物实例
    void OnDestroy()
    {
        // The proxy is removed from the manager even if no model was ever loaded.
        LAppLive2DManager.Instance.RemoveModel(this);
    }
}
