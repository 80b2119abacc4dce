/*
 * At Start, walks the whole hierarchy under this object depth-first and logs the slash-joined path
 * of every object that has an Image with no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComponentChecker : MonoBehaviour
{
    private GameObject obj;

	// Use this for initialization
	private void Start ()
	{
	    Go(transform, transform.name);
    }

	// Update is called once per frame
	private void Update () 
	{
	}

    public void func()
    {
        Debug.Log("OK");
    }

    private void Go(Transform tf, string name)
    {
        if (OK(tf))
        {
            Debug.Log(name);
        }

        for (int i = 0; i < tf.childCount; ++i)
        {
            var child = tf.GetChild(i);
            Go(child, name + "/" + child.name);
        }
    }

    /// <summary>
    /// Objects without an Image return false, but Go still visits their children.
    /// </summary>
    private bool OK(Transform tf)
    {
        var img = tf.gameObject.GetComponent<Image>();
        if (img == null)
        {
            return false;
        }
        return img.sprite == null;
    }
}
