/*
 * Fades shade objects at the top and bottom edges of a ScrollRect according to how far the content
 * extends past each edge. Start creates two copies of shieldPrefab under this object, tints their
 * children and places them on the viewport's top and bottom edges. Update places them again only
 * when the viewport size changes. Each frame it works out the overshoot at each edge, turns it
 * into an alpha and caches the last alpha per shade, so an unchanged value is not applied again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//警告：使用该组件请勿修改ScrollView的滑动方式！！
//警告：使用该组件请勿修改ScrollView的滑动方式！！
//警告：使用该组件请勿修改ScrollView的滑动方式！！
[RequireComponent(typeof(ScrollRect))]
public class ScrollViewShield : MonoBehaviour
{

    #region 常量
    //顶部阴影显示范围
    public const float TOUCH_BOUND_DIS = 50.0f;
    //屏蔽物体
    [SerializeField] GameObject shieldPrefab;
    //屏蔽的颜色
    [SerializeField] Color topColor;
    [SerializeField] Color bottomColor;


    #endregion
    //需要不停变化，用于控制屏蔽物体的物体
    private ScrollRect scrollRect;
    /// <summary>
    /// Index 0 is the top shade and 1 the bottom; the starting value -1 lies outside 0 to 1, so the
    /// first computed alpha is always applied.
    /// </summary>
    private float[] alphaRec = { -1, -1 };//防止屏蔽物体不停设置alpha导致的堆栈溢出
    private GameObject container;//承载物体
    private GameObject topShield;
    private GameObject bottomShield;
    /// <summary>
    /// This starts as the zero vector, so the first Update refreshes the placement again unless the
    /// viewport size is zero.
    /// </summary>
    private Vector2 lastScrollRectSize;

    // Use this for initialization
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        scrollRect = gameObject.GetComponent<ScrollRect>();
        container = scrollRect.content.gameObject;
        InitShieldObejct();

        SetShieldColor(topShield, topColor);
        SetShieldColor(bottomShield, bottomColor);
        RefreshShieldObejct();

    }

    // Update is called once per frame
    void Update()
    {
        //仅在ScrollView大小变化时刷新，优化性能
        if (lastScrollRectSize != BasicFunc.GetSize(scrollRect.gameObject))
        {
            RefreshShieldObejct();
            lastScrollRectSize = BasicFunc.GetSize(scrollRect.gameObject);
        }

        //判断内容物体和ScrollView的上下
        float containerHeight = BasicFunc.GetHeight(container);
        float scrollViewHeight = BasicFunc.GetHeight(scrollRect.gameObject);
        // Distance from the content's pivot up to its top edge; e.g. height 800 with pivot.y 1
        // gives 0, and with pivot.y 0.5 gives 400.
        float heightDiff = containerHeight * (1 - container.GetComponent<RectTransform>().pivot.y);
        // How far the content's top edge rises above the viewport's top edge; e.g. heightDiff 0,
        // viewport height 400 and content y 230 give 30.
        float containerTop = BasicFunc.GetY(container) + heightDiff - scrollViewHeight / 2;
        // Continuing the example, a top of 30 with content 1000 and viewport 400 gives -570, so
        // bottomDis is 570 and the bottom shade becomes fully opaque.
        float containerBottom = containerTop - containerHeight + scrollViewHeight;

        //设置两个屏蔽物体的显示状态
        float topDis = containerTop;
        float bottomDis = -containerBottom;

        SetShieldState(topShield, topDis, 0);
        SetShieldState(bottomShield, bottomDis, 1);

    }

    //初始化屏蔽物体
    void InitShieldObejct()
    {
        // RefreshShieldObejct also calls this, so the check keeps the shades from being created
        // twice.
        if (topShield != null)
        {
            return;
        }

        topShield = UnityEngine.Object.Instantiate(shieldPrefab);
        BasicFunc.SetParent(topShield, gameObject);


        bottomShield = UnityEngine.Object.Instantiate(shieldPrefab);
        BasicFunc.SetParent(bottomShield, gameObject);
    }

    //根据ScrollView刷新山屏蔽物体的显示
    void RefreshShieldObejct()
    {
        InitShieldObejct();
        // The shades sit at plus and minus half the viewport height and span its width.
        BasicFunc.SetY(topShield, BasicFunc.GetHeight(scrollRect.gameObject) / 2);
        BasicFunc.SetWidth(topShield, BasicFunc.GetWidth(scrollRect.gameObject));

        BasicFunc.SetY(bottomShield, -BasicFunc.GetHeight(scrollRect.gameObject) / 2);
        BasicFunc.SetWidth(bottomShield, BasicFunc.GetWidth(scrollRect.gameObject));
    }




    //根据传入参数来判断遮罩显示,ind = 0:顶部遮罩 ind = 1 :底部遮罩
    void SetShieldState(GameObject obj, float dis, int ind)
    {
        float alpha = -1f;
        // Alpha ramps linearly over 0 to 50: dis 25 gives 0.5, anything above 50 gives 1, and a
        // negative distance clamps to 0.
        if (dis > TOUCH_BOUND_DIS)
        {
            alpha = 1f;
        }
        else
        {
            alpha = Mathf.Max(0.0f, dis / TOUCH_BOUND_DIS);
        }

        if (BasicFunc.FloatEqual(alphaRec[ind], alpha))
        {
            return;
        }

        BasicFunc.SetAlpha(obj, alpha);
        alphaRec[ind] = alpha;

    }

    //行如其名
    void SetShieldColor(GameObject shield, Color color)
    {
        // Only the direct children of the shade are tinted, not the shade root itself.
        int childCnt = shield.transform.childCount;
        for (int i = 0; i < childCnt; i++)
        {
            BasicFunc.SetColor(shield.transform.GetChild(i).gameObject, color);
        }
    }
}
