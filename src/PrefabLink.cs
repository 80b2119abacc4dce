/*
 * Spawns a fresh copy of the serialized prefab on Awake and parents it under this object, first
 * destroying any stored earlier copy so only one instance remains.
 */
using UnityEngine;

public class PrefabLink : MonoBehaviour
{
    public GameObject Prefab
    {
        get { return prefab; }
    }

    [SerializeField]
    protected GameObject prefab;

    [SerializeField]
    [HideInInspector]
    protected GameObject instance;

    void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(instance);
        }

        instance = Instantiate(prefab);

        BasicFunc.SetParent(instance, gameObject);
    }
}
