/*
 * Drives a Live2D avatar model through LAppModelProxy. SetModel, SetCurrentSkin and
 * SetAnimPathForAvatarSkin only change the wanted model path; onDataChagned then loads it,
 * skipping empty paths and the path already loaded. Motions are skipped on devices that need low
 * quality, and the proxy's low-quality callback switches off the render camera.
 */
using JalveVia;
using System;
using UnityEngine;

namespace JalveVia
{
public class AvatarBodyPanel : MonoBehaviourUICheckable
{

    //avatar model
    public LAppModelProxy Live2dAppModel;
    public Camera m_Live2dRndCamera = null;
    public bool m_UsePresetAvatar;

    protected string m_lastModelPath = string.Empty;
    protected string m_avatarPath = string.Empty;

    protected override MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck)
    {
        return uiCheck.contains(MonoBehaviourUICheckable.checkUI(Live2dAppModel)
            .hasComponent<MeshRenderer>("MeshRenderer"), "checkName");
    }

    void Start()
    {
        // Hooked in Start so the proxy can turn off the render camera itself when it drops to low
        // quality.
        Live2dAppModel.m_LowQualityFunc = SetAvatarCameraDisable;
        if (m_UsePresetAvatar)
            showPresetModel();
    }

    public void showPresetModel()
    {
        // This load does not update m_lastModelPath, so a later SetModel with the same path loads
        // it again.
        Live2dAppModel.ChangeTheModel(Live2dAppModel.path);
    }


    // Play animation
    public void playAnimation(string subName, int priority = 2)
    {
        if (Singleton<DeviceManager>.GetInstance().NeedLowQuality)
            return;
        
        this.Live2dAppModel.StartRandomMotion(subName, priority);
    }

    //Play animation with delay
    public void playAnimationDelay(string subName, float delayTime, int priority = 2)
    {
        if (Singleton<DeviceManager>.GetInstance().NeedLowQuality)
            return;

        this.Live2dAppModel.StartRandomMotionDelay(delayTime, subName, priority);
    }

    // Set Avatar
    public void SetModel(String modelPath)
    {
        m_avatarPath = modelPath;

        onDataChagned();
    }


    public void SetCurrentSkin(AvatarSkin avatarSkin)
    {
        // If someone jump in, reactivate the avatar
        m_Live2dRndCamera.gameObject.SetActive(true);
        Live2dAppModel.SetVisible(true);
        Live2dAppModel.m_shotScreen = true;
        // A null skin keeps the previous path, so onDataChagned reloads nothing and only the
        // visibility changes above take effect.
        if (avatarSkin != null)
        {
            m_avatarPath = avatarSkin.BodyAnim;
        }

        onDataChagned();
    }

    public void SetAnimPathForAvatarSkin(int avatarID, int skinId)
    {
        m_avatarPath = AvatarHelper.GetAvatarBodyAnim(avatarID, skinId);
        onDataChagned();
    }

    public void SetAvatarCameraDisable()
    {
        if (m_Live2dRndCamera != null)
            m_Live2dRndCamera.gameObject.SetActive(false);
    }


    protected void onDataChagned()
    {
        // For example, calling SetModel twice with the same path loads the model once.
        if (m_avatarPath != m_lastModelPath && m_avatarPath != string.Empty)
        {
            Live2dAppModel.ChangeTheModel(m_avatarPath);
            m_lastModelPath = m_avatarPath;
        }
    }
}
}
