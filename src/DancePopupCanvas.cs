/*
 * Keeps one popup canvas alive across scene loads while the app is in Dance or Touch mode. Awake
 * keeps the first instance and destroys any later duplicate. A BeforeSceneChanged event into any
 * other mode clears the instance and destroys it. After each scene change the canvas is pointed at
 * the new scene's main camera.
 */
using UnityEngine;

public class DancePopupCanvas : MonoBehaviourExtend {

    private static DancePopupCanvas instance;

    void Awake()
    {
        // A later duplicate destroys itself and registers nothing, so only the first canvas reacts
        // to scene events.
        if (instance != null)
        {
            GameObject.Destroy(gameObject);
        }
        else
        {
            instance = this;
            GameObject.DontDestroyOnLoad(this);

            RegisterEvent(EventSignal.BeforeSceneChanged, OnBeforeSceneChanged);
            RegisterEvent(EventSignal.SceneChanged, OnSceneChanged);
        }
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnBeforeSceneChanged(BaseObject obj)
    {
        // The payload is the app mode being switched to, as a SimpleObject<AppMode>.
        AppMode appMode = ((SimpleObject<AppMode>)obj).val;
        switch (appMode) {
            case AppMode.Dance:
            case AppMode.Touch:
                break;
            case AppMode.Monitor:
            default:
                // The static instance is cleared first, so a canvas created in a later scene can
                // become the new instance.
                instance = null;
                Destroy(gameObject);
                break;
        }
    }

    void OnSceneChanged(BaseObject obj)
    {
        // Each scene has its own main camera, so the canvas is rebound after every load. If no
        // object carries the MainCamera tag, the lookup returns null and this line throws.
        Camera mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        gameObject.GetComponent<Canvas>().worldCamera = mainCamera;
    }
}
