/*
 * Holds at most one stored video object. Storing a new one destroys the previous one and detaches
 * the new one from its parent, and GetVideo hands the object out once and clears the slot.
 */
using UnityEngine;

public class VideoPreloadManager : Singleton<VideoPreloadManager> {
    GameObject storedObject = null;

    public void StoreVideo(GameObject obj) {
        if(storedObject != null) {
            Object.Destroy(storedObject);
        }
        
        BasicFunc.SetParent(obj, null);
        storedObject = obj;        
    }

    public GameObject GetVideo() {
        if(storedObject == null) {
            return null;
        }

        GameObject val = storedObject;
        storedObject = null;

        return val;
    }
}
