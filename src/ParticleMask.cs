/*
 * Clips a particle system and its child systems to this UI element's rectangle by giving each
 * renderer its own copy of a mask material and feeding that copy the element's bounds. Start
 * collects the systems, swaps in the material copies, then computes the bounds once. Update
 * repeats the bounds step every refreshTimeMs milliseconds when that value is positive. The bounds
 * are found in the local space of the canvas returned by CanvasManager, scaled, and written as
 * shader floats together with outAlpha.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class ParticleMask : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem ps;
    [SerializeField]
    private float outAlpha;
    [SerializeField]
    private Material materialPrefab;
    [SerializeField]
    private long refreshTimeMs = -1;
    private float updateTime = 0;
    /// <summary>
    /// Filled by Init; ChangeMaterial and Refresh both walk it, so Init has to run before them.
    /// </summary>
    private List<ParticleSystem> list = new List<ParticleSystem>();
    
	void Start () {
        Init();
        ChangeMaterial();
        Refresh();
    }

    void Init()
    {
        // GetComponentsInChildren returns systems on ps's own object as well as on every
        // descendant.
        ParticleSystem[] plist = ps.gameObject.transform.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < plist.Length; ++i)
        {
            list.Add(plist[i]);
        }
        list.Add(ps);
    }

    void ChangeMaterial()
    {
        MaskableGraphic graphic = gameObject.GetComponent<MaskableGraphic>();

        foreach (ParticleSystem p in list)
        {
            Material mat = p.GetComponent<Renderer>().sharedMaterial;
            // Each renderer gets its own instantiated material, so later SetFloat calls write into
            // that copy rather than into materialPrefab.
            Material newMat = GameObject.Instantiate(materialPrefab);
            // When the renderer had no material, the copy keeps the prefab's textures and is still
            // assigned.
            if (mat != null)
            {
                newMat.SetTexture("_MainTex", mat.GetTexture("_MainTex"));
                if (graphic != null)
                {
                    newMat.SetTexture("_MaskTex", graphic.mainTexture);
                }
            }
            p.GetComponent<Renderer>().sharedMaterial = newMat;
        }
    }

    void Update()
    {
        if (refreshTimeMs <= 0)
            return;
        updateTime += Time.deltaTime;
        // updateTime is in seconds; e.g. refreshTimeMs 500 triggers once more than 0.5 s has built
        // up, and then the counter restarts from zero.
        if (updateTime * 1000 > refreshTimeMs)
        {
            updateTime = 0;
            Refresh();
        }
    }

    void Refresh()
    {
        Canvas canvas = Singleton<CanvasManager>.GetInstance().GetCanvas().GetComponent<Canvas>();
        Vector2 pos;
        // Converts this object's world position to a point in the canvas's local space; if that
        // fails, no material is touched.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, transform.position, canvas.GetComponent<Camera>(), out pos))
        {
            Rect rect = canvas.GetComponent<RectTransform>().rect;
            float curWidth = rect.width;
            float curHeight = rect.height;
            float curRadio = curWidth / curHeight;
            Vector2 resolution = canvas.GetComponent<CanvasScaler>().referenceResolution;
            float width = resolution.x;
            float height = resolution.y;
            float radio = width / height;

            // Scale factor applied to the canvas-space bounds; e.g. a canvas rect 600 high gives r
            // = 2, so a min X of -50 becomes -100 and is written as -1 after the divide by 100.
            float r = 1200f / curHeight;

            RectTransform rt = transform as RectTransform;

            // Bounds are this element's rect offset by its pivot position in canvas space.
            float minX = rt.rect.x + pos.x;
            float minY = rt.rect.y + pos.y;
            float maxX = minX + rt.rect.width;
            float maxY = minY + rt.rect.height;

            minX *= r;
            maxX *= r;
            minY *= r;
            maxY *= r;

            foreach (ParticleSystem p in list)
            {
                p.GetComponent<Renderer>().sharedMaterial.SetFloat("_MinX", minX / 100);
                p.GetComponent<Renderer>().sharedMaterial.SetFloat("_MinY", minY / 100);
                p.GetComponent<Renderer>().sharedMaterial.SetFloat("_MaxX", maxX / 100);
                p.GetComponent<Renderer>().sharedMaterial.SetFloat("_MaxY", maxY / 100);
                
                p.GetComponent<Renderer>().sharedMaterial.SetFloat("_OutAlpha", outAlpha);
            }
        }
    }
}
