/*
 * Shows a millisecond readout, coloured by threshold, from the difference between TimeManager's
 * server time and the timestamp carried by each GetServerTime event. The text shows only when
 * JDCDebug.IsDebug() is true, and the panel destroys itself on the first Update after Unity
 * logging is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkInfoPanel : MonoBehaviourPanel
{
    [SerializeField]
    Text text;

    private void Awake()
    {
        text.gameObject.SetActive(JDCDebug.IsDebug());
        RegisterEvent(EventSignal.GetServerTime, OnGetServerTime);
    }

    void OnGetServerTime(BaseObject obj)
    {
        long localT = (obj as SimpleObject<long>).val;
        long serverT = TimeManager.GetInstance().GetServerTime();

        SetPing(serverT - localT);
    }

    void SetPing(long t)
    {
        text.text = t + " ms";
        // Example thresholds: 80 shows green, 250 shows yellow, and 500 or more shows red; a
        // negative difference is below 100 and also shows green.
        if (t < 100)
            text.color = Color.green;
        else if (t < 500)
            text.color = Color.yellow;
        else
            text.color = Color.red;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!Debug.logger.logEnabled)
        {
            Destroy(gameObject);
            return;
        }
    }
}
