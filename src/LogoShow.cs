/*
 * Runs the startup splash: Awake configures and initialises the SdkU3d SDK, and the logo plays
 * once the SDK reports that it has initialised. Awake registers the SDKInit handler before Init
 * calls SdkU3d.init, so the handler is already in place when the SDK reports back. The handler
 * starts the Play coroutine, which waits on a LogoPlay yield instruction until the logo's
 * animation queue marks it ready, then loads the "main" scene. Separately, Start checks the
 * command line on the Windows player and, when the launch token is missing, shows invalidPanel and
 * schedules the process to close after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Environment = System.Environment;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BrivoRix.Unity3d;

public class LogoShow : MonoBehaviour {
    /// <summary>
    /// ArgValid compares each argument to this token with ==, so a match must be exact, case
    /// included.
    /// </summary>
    private const string LAUNCHER_ARG = "examplelaunchtoken";

    /// <summary>
    /// Phase lengths for the logo's fade-in, hold and fade-out; one logo runs about 0.2 + 1.5 +
    /// 0.333 = 2.033 in the animation system's time unit.
    /// </summary>
    private readonly float LOGO_STAY_TIME = 1.5f;
    private readonly float LOGO_FADE_IN_TIME = .2f;
    private readonly float LOGO_FADE_OUT_TIME = .333f;

    [SerializeField] private Image vallaraLogo;
    [SerializeField] private Image zenvalorLogoLandscape;
    [SerializeField] private Image zenvalorLogoPortrait;
    [SerializeField] private GameObject invalidPanel;
    /// <summary>
    /// Host object that receives the SdkU3dCallbackMessage component in Awake.
    /// </summary>
    [SerializeField] private GameObject scriptSDK;

    private void Awake() {
        EventManager.RegisterEvent(this, EventSignal.SDKInit, OnSDKInitEvent);
        scriptSDK.AddComponent<SdkU3dCallbackMessage>();

        Init();
        // Both logos start inactive; PlayLogo activates only the image being shown.
        HideLogo();

        InitOrientation();
    }

    private void Init() {
        // The properties and the callback module are set before SdkU3d.init is called, and debug
        // mode is switched on only after init.
        SdkU3d.setPropStr("JF_GAMEID", "YOUR_GAME_ID");
        SdkU3d.setPropStr("JF_OPEN_LOG_URL", "http://applog.game.example:9990/open_log");
        SdkU3d.setPropStr("JF_PAY_LOG_URL", "http://applog.game.example:9990/pay_log");
        SdkU3d.setPropStr("JF_LOG_KEY", "YOUR_LOG_KEY");
        SdkU3d.setCallbackModule("ScriptSDK");
        UnityEngine.Debug.Log("====ntInit====");
        SdkU3d.init();

        SdkU3d.setDebugMode(true);
    }

    private void Start() {
        if(ArgValid()) {
            ShowInvalidLaunch(false);
        } else {
            ShowInvalidLaunch(true);
        }
    }

    /// <summary>
    /// Passing true shows the panel and starts a JDAnimationDelay of 5 on this object, whose
    /// completion callback calls CloseApplication; passing false only hides the panel and schedules
    /// nothing.
    /// </summary>
    private void ShowInvalidLaunch(bool val) {
        invalidPanel.SetActive(val);

        if(val) {
            AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, 5, (BaseAnimation ba) => {
                CloseApplication();
            });
        }
    }

    private void HideLogo() {
        HideZenvaLorLogo();
        HideVallaraLogo();
    }

    /// <summary>
    /// Does nothing outside the Windows player; ArgValid passes on every other platform, so this
    /// path is only reached there.
    /// </summary>
    private void CloseApplication() {
        if(Application.platform == RuntimePlatform.WindowsPlayer) {
            Process process = Process.GetCurrentProcess();
            process.Kill();
            Application.Quit();
        }
    }

    /// <summary>
    /// Index 0 of GetCommandLineArgs is the program itself, so the scan starts at 1, and fewer than
    /// two entries means there are no real arguments. Example: ["game.exe", "-x", LAUNCHER_ARG]
    /// returns true at index 2, while ["game.exe"] returns false.
    /// </summary>
    private bool ArgValid() {
        if(Application.platform == RuntimePlatform.WindowsPlayer) {
            string[] cmds = Environment.GetCommandLineArgs();
            if(cmds.Length < 2) {
                return false;
            }
            
            for(int i = 1; i < cmds.Length; i++) {
                if(cmds[i] == LAUNCHER_ARG) {
                    return true;
                }
            }

            return false;
        }

        return true;
    }

    private void OnSDKInitEvent(BaseObject obj) {
        StartCoroutine(Play());
    }

    /// <summary>
    /// Only the Vallara logo is played here; the coroutine resumes once its LogoPlay reports that
    /// it is ready, after the fade-out completes.
    /// </summary>
    private IEnumerator Play() {
        LogoPlay vallaraLogoPlayer = PlayVallaraLogo();
        yield return vallaraLogoPlayer;

        OnPlayFinish();
    }

    private void OnPlayFinish() {
        // The announcement request is made on one specific SDK channel only; every channel then
        // loads the "main" scene.
        if(SdkU3d.getChannel() == "baidu") {
            SdkU3d.ntGetAnnouncementInfo();
        }
        SceneManager.LoadScene("main");
    }

    private void InitOrientation() {
        OrientationManager.SwitchToDefaultOrientation();
    }

    /// <summary>
    /// Alpha is set to 0 first so the fade-in starts from invisible. The queue then runs fade-in,
    /// hold and fade-out on the same object, and its completion callback calls lp.Ready, which
    /// releases any coroutine yielding on lp.
    /// </summary>
    private void PlayLogo(GameObject obj, LogoPlay lp) {
        obj.SetActive(true);

        BasicFunc.SetAlpha(obj, 0);
        AnimationManager.AddAnimation<JDAnimationQueue>(obj, -1, (BaseAnimation ba) => {
            lp.Ready();
        }).SetData(1, new BaseAnimation[] {
            AnimationManager.AddAnimation<JDAnimationFadein>(obj, LOGO_FADE_IN_TIME),
            AnimationManager.AddAnimation<JDAnimationDelay>(obj, LOGO_STAY_TIME),
            AnimationManager.AddAnimation<JDAnimationFadeout>(obj, LOGO_FADE_OUT_TIME)
        });
    }

    private LogoPlay PlayZenvalorLogo() {
        LogoPlay ret = new LogoPlay();
        Direction direction = OrientationManager.GetDefaultOrientation();
        // The landscape image is used when the default orientation is HORIZONTAL, and the portrait
        // image for any other value.
        Image usedImage = direction == Direction.HORIZONTAL ? zenvalorLogoLandscape : zenvalorLogoPortrait;
        PlayLogo(usedImage.gameObject, ret);

        return ret;
    }

    private void HideZenvaLorLogo() {
        zenvalorLogoLandscape.gameObject.SetActive(false);
        zenvalorLogoPortrait.gameObject.SetActive(false);
    }

    private LogoPlay PlayVallaraLogo() {
        LogoPlay ret = new LogoPlay();
        PlayLogo(vallaraLogo.gameObject, ret);

        return ret;
    }

    private void HideVallaraLogo() {
        vallaraLogo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity polls keepWaiting every frame while a coroutine yields this object, and the coroutine
    /// resumes once Ready has set the flag. There is no reset, so each instance serves a single
    /// wait.
    /// </summary>
    public class LogoPlay : CustomYieldInstruction {
        private bool ready;

        public override bool keepWaiting {
            get {
                return !ready;
            }
        }

        public void Ready() {
            ready = true;
        }
    }
}
