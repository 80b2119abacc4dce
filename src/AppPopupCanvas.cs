/*
 * Keeps one popup canvas alive across scene loads: the first instance persists, and later copies
 * destroy themselves in Awake. On scene events it destroys itself when leaving for App mode, or
 * rebinds the Canvas world camera to the new scene's main camera.
 */
using UnityEngine;
public class AppPopupCanvas : MonoBehaviourExtend
{
    static private AppPopupCanvas instance;

    void Awake()
    {
        if( instance != null )
        {
            Destroy( this.gameObject );
            return;
        }

        instance = this;
        DontDestroyOnLoad( this );

        RegisterEvent( EventSignal.BeforeSceneChanged, OnBeforeSceneChanged );
        RegisterEvent( EventSignal.SceneChanged, OnSceneChanged );
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnBeforeSceneChanged( BaseObject obj )
    {
        AppMode scene = ( obj as SimpleObject<AppMode> ).val;
        switch( scene )
        {
        case AppMode.App:
            // Clearing the static reference lets a canvas in a later scene become the single
            // instance.
            instance = null;
            Destroy( gameObject );
            break;
        }
    }

    void OnSceneChanged( BaseObject obj )
    {
        // Requires an object tagged MainCamera that has a Camera component.
        Camera cam = GameObject.FindGameObjectWithTag( "MainCamera" ).GetComponent<Camera>();
        gameObject.GetComponent<Canvas>().worldCamera = cam;
    }
}
