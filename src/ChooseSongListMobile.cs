/*
 * Fades a black shield at the bottom of the mobile song list according to the scroll view's
 * touch-bottom callback. When the callback reports false, the shield is fully opaque.
 */
using UnityEngine;

public class ChooseSongListMobile : ChooseSongList
{
    [SerializeField] GameObject bottomBlackShield;
    protected override void Awake()
    {
        base.Awake();
        scrollView.touchBottomCallback += OnTouchBottom;
    }

    void OnTouchBottom(bool val, float dis)
    {
        SetBlackShow(val, dis);
    }

    void SetBlackShow(bool val, float dis)
    {
        if (val == false)
        {
            BasicFunc.SetAlpha(bottomBlackShield, 1f);
        }
        else
        {
            // Alpha is the distance over 50, so a distance of 25 gives 0.5 and 50 gives 1.
            float showDis = 50.0f;
            BasicFunc.SetAlpha(bottomBlackShield, dis / showDis);
        }
    }
}
