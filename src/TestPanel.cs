using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel with empty lifecycle hooks; it adds no behaviour to MonoBehaviourPanel.
/// </summary>
public class TestPanel : MonoBehaviourPanel
{
    private void Awake()
    {
    }

    // Use this for initialization
    private void Start ()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
