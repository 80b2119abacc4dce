/*
 * Adds to a Unity ScrollRect snapping to items, optional endless looping, edge-proximity callbacks
 * and handing off drags between nested scroll views. Items passed to AddItem are parented to the
 * container. The first item's LayoutElement min size becomes the single item size that all
 * index-to-position math uses. Two spacer LayoutElements at the head and tail pad the content so
 * an item can be brought to the snap point. Each Update polls the view size, runs calls queued
 * until the view has a real size, reports edges, and picks a State from drag, wheel, tween or
 * inertia. In loop mode it rotates sibling order so the content never runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

/*
 * 基于 UnityEngine.UI.ScrollRect 和 UnityEngine.UI.HorizontalOrVerticalLayoutGroup 实现的 ScrollView 功能
 * 
 * 1.同一挂点下，往 ScrollRect 添加 Item 对象时，会自动设置父节点为 Container
 * 2.Container 下所有元素应该都是 LayoutElement
 * 3.CenterItemAtCenter 与 CenterItemIndex 决定Center的迭代规则
 * 4.Loop 决定是否循环
 */

[RequireComponent(typeof(ScrollRect))]
public class ScrollView : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
{
    //store up all the items under container, ignore empty objects
    List<GameObject> items = new List<GameObject>();
    //window showing area
    [SerializeField]
    GameObject container = null;

    // 目标变换时，缓动时，每秒 至少 滚动多少像素，默认为 100
    const float MIN_TARGET_MOVE_PIXEL_PER_S = 100f;
    // 越大缓动时间越长
    const float MOVE_SPEED_RATE = 0.1f;

    /// <summary>
    /// Invoked every frame while inertia has stayed under AUTO_MOVE_SPEED_LOWER_BOUND_PER_S for at
    /// least MIN_LOW_SPEED_TIME, and only when no drag, wheel or tween is active.
    /// </summary>
    public BasicDelegateV lowSpeedCallback;

    /// <summary>
    /// Fired once per drag, when OnDrag first passes the drag thresholds. If the drag ends before
    /// that happens, OnEndDrag fires it instead.
    /// </summary>
    public BasicDelegateV iAmSurePlayerWantToOperateThisScrollViewCallBack;

    /// <summary>
    /// Receives targetIndex when a tween started by ChangeTargetValue reaches its target. It is not
    /// called for the instant jump in CenterOnItem with rightNow.
    /// </summary>
    public BasicDelegateV<int> centerOnItemCallback;

    //Center Item
    bool movingToTarget = false;
    [SerializeField]
    bool centerItemAtCenter = false;//if true, center item at center of showing area, else center on a custom item
    /// <summary>
    /// Viewport slot, counted in item lengths from the view's start, that snapping lines the target
    /// item up with. GetContainerTarget clamps it to the container's child count minus one.
    /// </summary>
    [SerializeField]
    int centerItemIndex = 1;//available if CenterItemAtCenter is false
    /// <summary>
    /// Index into items of the last centering request. OnItemRemoved sets it to -1 when the list
    /// empties, which stops OnScrollViewSizeChanged from re-targeting.
    /// </summary>
    int targetIndex;
    /// <summary>
    /// Container position the tween heads for, in GetContainerPosition's units, which include the
    /// itemOffset shift. ChangeItemOffset moves it by one container length when itemOffset wraps,
    /// so the tween is not thrown off by the rotation.
    /// </summary>
    float targetValue;

    //moveing to target's speed per sec
    const float AUTO_MOVE_SPEED_LOWER_BOUND_PER_S = 400f;

    //offset the item to right,currently only support once    
    [SerializeField]
    bool loop = false;
    /*
     * [-2, 2]
     * [0][1][2]
     * offset 1,the container still show [-2,2] area, but [1][0][1] relation changed
     */
    int itemOffset = 0;
    /// <summary>
    /// Set only by CheckLoop. It also drives addEmptyObject through SetAddEmptyObject: the spacers
    /// are kept while there are too few items and dropped while the loop is active.
    /// </summary>
    bool elementTooFewToLoop = false;//为true的情况下，会改变整体表现
    /// <summary>
    /// When true, slow inertia just ends in STOP with no snap to an item.
    /// </summary>
    bool stickCurrentItem = false;//是否强制吸附最近的格子

    // 吸附到格子中心的最小像素阈值
    const float MIN_BLOCK_POS_OFFSET_THRESHOLD = 20f;

    //item size, saved from the first added item
    bool saveItemSize = false;
    /// <summary>
    /// Min width and height of the first added item's LayoutElement. Every later item is treated as
    /// this size.
    /// </summary>
    Vector2 itemSize;

    //auto move
    float lastContainerPos;
    /// <summary>
    /// Seconds of continuous low-speed inertia. It is reset to 0 each time the speed first drops
    /// below the bound.
    /// </summary>
    float lowSpeedTime = 0;
    const float MIN_LOW_SPEED_TIME = 0.1f;
    bool isAutoMoveLowSpeed = false;//pre frame in lowspeed
    bool isReallyAutoMoveLowSpeed = false;//								   in lowspeed for long time

    /// <summary>
    /// Distance from an edge under which the touch callbacks fire. OnEndDrag also uses it as the
    /// factor that turns the first decided drag delta into a fling velocity.
    /// </summary>
    public const float TOUCH_BOUND_DIS = 50f;

    /// <summary>
    /// Latches to true the first time the view is longer than one pixel along the scroll axis.
    /// </summary>
    bool checkScrollViewAndEmptySizeValid = false;

    RectTransform _scrollViewRectTransform;
    RectTransform _conttainerRectTransform;

    /// <summary>
    /// Only ChangeState assigns currentState, and NULL is rejected there.
    /// </summary>
    public enum State
    {
        NULL,//default state
        DRAG,//when draging container
        MOVE_TO_TARGET,//invoked ChangeTargetValue(float[mannual invoke],boolean[whether execute right now]), mannual invoke center 
        AUTO_MOVE,//by scroll rect's physics
        STOP,
    }
    public delegate void OnStateChangedDelegate(State oriState, State curState);
    
    /// <summary>
    /// Called from ChangeState only when the state really changes and CheckStateSwitchAvaliable
    /// allows the switch.
    /// </summary>
    public OnStateChangedDelegate onStateChanged;
    /// <summary>
    /// The callbacks fire every frame while within TOUCH_BOUND_DIS of that edge, and once with
    /// false on leaving it. dis can be negative when the content is pulled past the edge.
    /// </summary>
    public delegate void TouchBoundCallBack(bool touch, float dis);//dis：相对于边界的距离
    public TouchBoundCallBack touchTopCallback;
    public TouchBoundCallBack touchBottomCallback;

    bool touchTop = false;
    bool touchBottom = false;
    /// <summary>
    /// The container must be assigned before Awake, because the spacers are created under it here.
    /// </summary>
    void Awake()
    {
        bool horizontal = transform.GetComponent<ScrollRect>().horizontal;
        bool vertical = transform.GetComponent<ScrollRect>().vertical;
        if ((horizontal && vertical) || (!horizontal && !vertical))
        {
            Debug.LogWarning("Don't surpport 0-dir or 2-dir");
        }
        // With both axes enabled, horizontal wins. With neither enabled, vertical is used.
        moveDirection = horizontal ? Direction.HORIZONTAL : Direction.VERTICAL;

        CreateEmptyObject();

        OnLoopStateChanged();
    }

    HorizontalOrVerticalLayoutGroup containerLayoutGroup = null;
    /// <summary>
    /// The container's layout group is looked up once and cached. Its spacing feeds every position
    /// calculation.
    /// </summary>
    HorizontalOrVerticalLayoutGroup GetContainerLayoutGroup()
    {
        if (containerLayoutGroup == null)
        {
            containerLayoutGroup = container.GetComponent<HorizontalOrVerticalLayoutGroup>();
        }
        return containerLayoutGroup;
    }

    /// <summary>
    /// Returns the LayoutElement's min size along the scroll axis, which is how the spacer lengths
    /// are stored.
    /// </summary>
    float GetLayoutElementMinValue(LayoutElement le)
    {
        switch (moveDirection)
        {
            case Direction.HORIZONTAL:
                return le.minWidth;
            case Direction.VERTICAL:
                return le.minHeight;
            default:
                return 0;
        }
    }

    /// <summary>
    /// A repeated value is a no-op. Otherwise the spacers are resized through the deferred queue,
    /// and RefreshEmptyObjectSize hides them when the flag is false.
    /// </summary>
    void SetAddEmptyObject(bool val)
    {
        if (addEmptyObject == val)
        {
            return;
        }
        addEmptyObject = val;
        RefreshEmptyObjectSize();
    }

    bool IsAddEmptyObject()
    {
        return addEmptyObject;
    }

    /// <summary>
    /// Rotates back by the current offset, so itemOffset returns to 0 and the items regain their
    /// list order.
    /// </summary>
    void ResetItemOffset()
    {
        ChangeItemOffset(-itemOffset);
    }

    /// <summary>
    /// Rotates which item sits in which sibling slot by val, and moves the container back by the
    /// same number of item pitches so the visible content stays put. Example with 5 items, width
    /// 100 and spacing 10, val 2: the raw position changes by -220 while itemOffset grows by 2.
    /// GetContainerPosition adds 2*110, so the logical position is unchanged.
    /// </summary>
    void ChangeItemOffset(int val)
    {
        if (val == 0)
        {
            return;
        }

        if (items.Count == 0)
        {
            return;
        }

        float spacing = GetContainerLayoutGroup().spacing;
        // C#'s % keeps the sign, so -7 with 5 items becomes -2.
        val %= items.Count;

        ContainerPositionMove(-val * (GetSizeValue(itemSize) + spacing));
        itemOffset += val;
        // The modulo below removes a whole cycle from itemOffset, which drops the logical position
        // by about one container length. targetValue is shifted the same way so an active tween
        // keeps its destination.
        if (itemOffset >= items.Count)
        {
            targetValue -= GetSizeValue(GetContainerSize());
        }
        else if (itemOffset <= -items.Count)
        {
            targetValue += GetSizeValue(GetContainerSize());
        }

        itemOffset %= items.Count;

        // Ending and re-beginning the ScrollRect drag makes it take the moved container as its new
        // drag origin. pressPosition is shifted the same amount, so OnDrag's delta stays
        // continuous.
        if (isDragging)
        {
            ScrollRect scrollRect = gameObject.GetComponent<ScrollRect>();
            scrollRect.OnEndDrag(latestDragEventData);

            Vector2 tempVec = latestDragEventData.pressPosition;
            AddPositionValue(ref tempVec, -val * (GetSizeValue(itemSize) + spacing));
            latestDragEventData.pressPosition = tempVec;

            scrollRect.OnBeginDrag(latestDragEventData);
        }

        RefreshSiblingIndex();
    }

    /// <summary>
    /// Moves the container along the scroll axis in position-value units. On the vertical axis the
    /// sign is flipped, so a positive val lowers y. Moves smaller than 0.001 are ignored.
    /// </summary>
    void ContainerPositionMove(float val)
    {
        if (val < 0.001f && val > -0.001f)
        {
            return;
        }

        switch (moveDirection)
        {
            case Direction.HORIZONTAL:
                var trans1 = container.GetComponent<RectTransform>();
                trans1.localPosition += new Vector3(val, 0, 0);
                break;

            case Direction.VERTICAL:
                var trans2 = container.GetComponent<RectTransform>();
                trans2.localPosition += new Vector3(0, -val, 0);
                break;
        }
    }

    /// <summary>
    /// Guards CreateEmptyObject so that Awake and each RefreshSiblingIndex share one pair of
    /// spacers.
    /// </summary>
    bool emptyAdded = false;

    /// <summary>
    /// Creates the head and tail spacers as inactive, zero-size LayoutElements under the container.
    /// RefreshEmptyObjectSize later sizes and shows them.
    /// </summary>
    void CreateEmptyObject()
    {
        if (emptyAdded) return;
        headEmptyObj = new GameObject();
        headEmptyObj.AddComponent<LayoutElement>();
        BasicFunc.SetParent(headEmptyObj, container);

        tailEmptyObj = new GameObject();
        tailEmptyObj.AddComponent<LayoutElement>();
        BasicFunc.SetParent(tailEmptyObj, container);

        LayoutElement headLayoutElement = headEmptyObj.GetComponent<LayoutElement>();
        LayoutElement tailLayoutElement = tailEmptyObj.GetComponent<LayoutElement>();

        headLayoutElement.minWidth = 0;
        headLayoutElement.minHeight = 0;
        tailLayoutElement.minWidth = 0;
        tailLayoutElement.minHeight = 0;

        headEmptyObj.SetActive(false);
        tailEmptyObj.SetActive(false);

        emptyAdded = true;

        this.headLayoutElement = headLayoutElement;
        this.tailLayoutElement = tailLayoutElement;
    }

    /// <summary>
    /// The spacers are kept as the first and last siblings by RefreshSiblingIndex.
    /// </summary>
    private GameObject headEmptyObj = null;
    private GameObject tailEmptyObj = null;
    LayoutElement headLayoutElement = null;
    LayoutElement tailLayoutElement = null;

    // 在容器开头结尾添加一个空白的 gameObject, 方便判断是否到达边界
    // itemGap 为实际计算时的布局对象之间的间距
    [SerializeField]
    bool addEmptyObject = true;

    /// <summary>
    /// The size getters below read these cached transforms, so they work from Start onward.
    /// </summary>
    void Start()
    {
        _scrollViewRectTransform = gameObject.GetComponent<RectTransform>();
        _conttainerRectTransform = GetContainer().GetComponent<RectTransform>();
    }

    /// <summary>
    /// Starts at zero, so the first Update reports a size change and triggers an initial re-layout.
    /// </summary>
    Vector2 lastScrollViewSize = Vector2.zero;

    //  获取当前窗口宽高
    Vector2 GetScrollViewSize()
    {
        return _scrollViewRectTransform.rect.size;
    }

    Vector2 GetContainerSize()
    {
        return _conttainerRectTransform.rect.size;
    }
    //  自动根据当前的滚动方向获取滚动值
    float GetSizeValue(Vector2 v2)
    {
        // Returns x for horizontal and y for vertical. Both are positive lengths.
        float val = 0;
        switch (moveDirection)
        {
            case Direction.HORIZONTAL:
                val = v2.x;
                break;
            case Direction.VERTICAL:
                val = v2.y;
                break;
        }
        return val;
    }
    //  自动根据当前的滚动方向获取x或者-y轴的偏移值
    float GetPositionValue(Vector2 v2)
    {
        // Vertical y is negated so both axes share one convention: moving the content toward its
        // far end lowers the value, from 0 at the start down to minus the overflow.
        float val = 0;
        switch (moveDirection)
        {
            case Direction.HORIZONTAL:
                val = v2.x;
                break;
            case Direction.VERTICAL:
                val = -v2.y;
                break;
        }
        return val;
    }
    /// <summary>
    /// Applies an offset using the same sign convention as GetPositionValue.
    /// </summary>
    void AddPositionValue(ref Vector2 v2, float v)
    {
        switch (moveDirection)
        {
            case Direction.HORIZONTAL:
                v2.x += v;
                break;
            case Direction.VERTICAL:
                v2.y -= v;
                break;
        }
    }

    Direction moveDirection = Direction.HORIZONTAL;

    public GameObject GetContainer()
    {
        return container;
    }

    /// <summary>
    /// Starting in STOP means the first inertia frames cannot switch to AUTO_MOVE, because only
    /// DRAG may lead there.
    /// </summary>
    State currentState = State.STOP;//initial state is State.STOP

    public bool IsAutoMovingSlowly()
    {
        return isReallyAutoMoveLowSpeed;
    }

    /// <summary>
    /// Clearing both flags restarts the low-speed timer the next time inertia slows.
    /// </summary>
    void LeaveAutoMoveLowStatus()
    {
        isAutoMoveLowSpeed = false;
        isReallyAutoMoveLowSpeed = false;
    }

    void SetTouchTop(bool val, float dis)
    {
        touchTop = val;
        if (touchTopCallback != null)
        {
            touchTopCallback(val, dis);
        }
    }
    void SetTouchBottom(bool val, float dis)
    {
        touchBottom = val;
        if (touchBottomCallback != null)
        {
            touchBottomCallback(val, dis);
        }
    }

    /// <summary>
    /// The order matters. Deferred calls run before the state is chosen, and CheckLoop runs before
    /// lastContainerPos is stored, so both see the same frame.
    /// </summary>
    void Update()
    {
        // dynamic query whether scroll view size has changed
        if (CheckScrollViewSizeChange())
        {
            OnScrollViewSizeChanged();
        }

        // Calls queued while this loop drains (for example CenterOnItem queuing from inside a
        // queued call) are picked up by the same while loop.
        if (waitForScrollViewSizeFunc.Count > 0)
        {
            if (CheckScrollViewAndEmptySizeValid())
            {
                while (waitForScrollViewSizeFunc.Count > 0)
                {
                    waitForScrollViewSizeFunc.Dequeue()();
                }
            }
        }

        // 边界判断
        if (!IsLoop())
        {
            // The edge checks are skipped while looping, because a looping container has no edge.
            float curContainerPosition = GetContainerPosition();
            float containerSize = GetSizeValue(GetContainerSize());
            float scrollViewSize = GetSizeValue(GetScrollViewSize());

            // Example: with a position of -30, topDistance is 30, which is under 50, so the top
            // callback fires with 30.
            float topDistance = -curContainerPosition;
            if (topDistance < TOUCH_BOUND_DIS)
            {
                SetTouchTop(true, topDistance);
            }
            else
            {
                if (touchTop && topDistance > TOUCH_BOUND_DIS)
                {
                    SetTouchTop(false, topDistance);
                }
            }

            // Example: container 1040, view 600, position -420 gives bottomDistance 20, so the
            // bottom callback fires.
            float bottomDistance = curContainerPosition + (containerSize - scrollViewSize);
            if (bottomDistance < TOUCH_BOUND_DIS)
            {
                SetTouchBottom(true, bottomDistance);
            }
            else
            {
                if (touchBottom && bottomDistance > TOUCH_BOUND_DIS)
                {
                    SetTouchBottom(false, bottomDistance);
                }
            }
        }

        // 每帧的状态变化
        State nextState = State.AUTO_MOVE;

        // Priority order: finger drag, then recent wheel input, then a running tween, then
        // inertia. Either of the first two cancels a tween.
        if (IsDragging())
        {
            movingToTarget = false;
            nextState = State.DRAG;
        }
        else if (IsScrolling())
        {
            // 本次拖动被终止，滚动行为优先级高
            movingToTarget = false;
            nextState = State.DRAG;
        }
        else if (movingToTarget)
        {
            //Better perfomance when no items
            if (container.transform.childCount == 0)
            {
                movingToTarget = false;
                nextState = State.STOP;
            }
            else
            {
                bool moveOver = false;
                // Each frame moves a share of the remaining distance with a minimum speed.
                // moveOver comes back true once the target would be reached or passed.
                float offset = GetOneStepMoveDistance(GetContainerPosition(), targetValue, Time.deltaTime, out moveOver);

                ContainerPositionMove(offset);
                if (moveOver)  //move over, and then center show items[targetIndex],
                {
                    movingToTarget = false;
                    if (centerOnItemCallback != null)
                    {
                        centerOnItemCallback(targetIndex);
                    }
                    nextState = State.STOP;
                }
                else
                {
                    nextState = State.MOVE_TO_TARGET;
                }
            }
        }
        else
        {
            // check is a auto move or user press & release throw a move
            float moveVelocity = Mathf.Abs(GetContainerPosition() - lastContainerPos) / Time.deltaTime;
            // AUTO_MOVE is proposed here, but ChangeState only accepts it coming from DRAG.
            // Inertia that starts after a drag becomes AUTO_MOVE, while a container already in
            // STOP stays there.
            if (currentState != State.STOP)
            {
                nextState = State.AUTO_MOVE;
            }
            // Velocity is measured from the logical position, so a loop rotation in the previous
            // frame does not register as a jump.
            if (moveVelocity > AUTO_MOVE_SPEED_LOWER_BOUND_PER_S)
            {
                LeaveAutoMoveLowStatus();
            }
            else
            {
                if (!isAutoMoveLowSpeed)
                {
                    isAutoMoveLowSpeed = true;
                    lowSpeedTime = 0;
                }
                lowSpeedTime += Time.deltaTime;

                // Low speed must last 0.1 s before snapping begins, so one slow frame in a fling
                // does not trigger it.
                if (lowSpeedTime >= MIN_LOW_SPEED_TIME)
                {
                    if (!isReallyAutoMoveLowSpeed)
                    {
                        isReallyAutoMoveLowSpeed = true;
                    }
                }

                if (IsAutoMovingSlowly() && lowSpeedCallback != null)
                {
                    lowSpeedCallback();
                }
            }

            //adjust center
            if (IsAutoMovingSlowly())
            {
                if (stickCurrentItem)
                {
                    nextState = State.STOP;
                }
                else
                {
                    float offset;
                    // The index returned is into items. offset is the signed move that would
                    // center it, with the loop's wrapped alternative also considered.
                    int index = GetCurrentCenter(out offset); // get current centered item's index

                    // Example: an offset of 12 px is under the 20 px threshold, so the container
                    // jumps straight there and the state becomes STOP in the same frame.
                    if (Mathf.Abs(offset) < MIN_BLOCK_POS_OFFSET_THRESHOLD)
                    {
                        // 直接强势矫正，杜绝了： ①停止惯性滚动 -》 ②容器已经停下来 -》 ③接受后续滚动操作 -》 ..不播放"缓动到正确位置"的动画的时序
                        ContainerPositionMove(offset);
                        nextState = State.STOP;
                    }
                    else
                    {
                        Debug.Log(moveDirection + " StopMovement ");
                        // Larger offsets kill the ScrollRect velocity and start a tween.
                        // CenterOnItem queues the call, so the tween starts on the next Update's
                        // queue drain.
                        GetComponent<ScrollRect>().StopMovement();
                        CenterOnItem(index);
                    }
                }
            }
        }
        if (loop)
        {
            // Runs every frame while loop is set, even when looping is currently disabled for too
            // few items, because CheckLoop is what decides that.
            CheckLoop(); //当能够触碰到循环边界的时候调整位置
        }

        ChangeState(nextState);
        // The logical position is stored, which includes the itemOffset shift, so next frame's
        // velocity compares like with like.
        lastContainerPos = GetContainerPosition(); // 仅用来判断该容器每帧的位移情况：是被动还是主被动
    }

    /// <summary>
    /// Re-sizes the spacers for the new view and, when a target exists, re-targets it, because the
    /// centering position depends on the view size.
    /// </summary>
    void OnScrollViewSizeChanged()
    {
        RefreshEmptyObjectSize();
        if (targetIndex >= 0)
        {
            ChangeTargetValue(GetContainerTarget(targetIndex));
        }
    }

    bool CheckScrollViewAndEmptySizeValid()
    {
        // 类初始化的时候，会直接走一边 Awake 和 Start，RefreshEmptyObjectSize() 有机会成功，如果发现没有成功
        // 则一直执行到成功为止，后续窗口大小发生变化，会有其他更新逻辑
        if (!checkScrollViewAndEmptySizeValid)
        {
            // A view of one pixel or less along the axis is treated as not laid out yet, and the
            // queued calls keep waiting.
            checkScrollViewAndEmptySizeValid = GetSizeValue(GetScrollViewSize()) > 1.0f;
            return checkScrollViewAndEmptySizeValid;
        }
        else
        {
            return true;
        }
    }

    //实时监听scrollview的大小变化，这样可以在进入游戏界面后，成功居中容器
    bool CheckScrollViewSizeChange()
    {
        // Compares against the size seen on the previous call and updates it, so each change is
        // reported exactly once.
        bool changed = true;

        Vector2 scrollViewSize = GetScrollViewSize();
        changed = !BasicFunc.Vector2Equal(lastScrollViewSize, scrollViewSize);

        lastScrollViewSize = scrollViewSize;
        return changed;
    }

    /// <summary>
    /// Entering the too-few state first undoes any rotation, then turns the spacers on. Leaving the
    /// state turns them off.
    /// </summary>
    void SetElementTooFewToLoop(bool val)
    {
        if (elementTooFewToLoop == val)
        {
            return;
        }
        elementTooFewToLoop = val;
        if (val)
        {
            ResetItemOffset();
        }

        SetAddEmptyObject(elementTooFewToLoop);
        OnLoopStateChanged();
    }

    /// <summary>
    /// The body is empty, so calls from Awake and SetElementTooFewToLoop have no effect.
    /// </summary>
    void OnLoopStateChanged()
    {
    }

    /// <summary>
    /// Subtracts the two spacer lengths and their two gaps when spacers are on, leaving the length
    /// of the items plus the spacing between them.
    /// </summary>
    float GetContainerSizeValueWithoutEmptyObject()
    {
        float val = GetSizeValue(GetContainerSize());
        if (addEmptyObject)
        {
            HorizontalOrVerticalLayoutGroup layoutGroup = GetContainerLayoutGroup();
            val -= GetLayoutElementMinValue(headLayoutElement) + GetLayoutElementMinValue(tailLayoutElement) + layoutGroup.spacing + layoutGroup.spacing;
        }
        return val;
    }

    /// <summary>
    /// Does nothing until an item size is known. cur is the raw container position, not the logical
    /// one.
    /// </summary>
    void CheckLoop()
    {
        if (!saveItemSize)
        {
            return;
        }
        float cur = GetPositionValue(BasicFunc.GetPosition(container));
        float containerSize = GetContainerSizeValueWithoutEmptyObject();
        float scrollViewSize = GetSizeValue(GetScrollViewSize());
        float totalDis = containerSize - scrollViewSize;

        // Example: items 100 long, 1000 of content and a 600 view give totalDis 400. That gives
        // fNum 4 and about 0.97 spare items on each side.
        float itemSizeValue = GetSizeValue(itemSize);

        //每次循环都是在左右各摆放几个备用元素，这样元素之间不会发生明显的间隙
        float maxLeftCount = (totalDis / itemSizeValue - 1.1f) / 3f;
        // Both spare counts are equal, so fNum minus three times the count is always 1.1, and hNum
        // below works out to 1.
        float maxRightCount = (totalDis / itemSizeValue - 1.1f) / 3f;

        //如果容器范围不够，不可以转动
        if (totalDis < itemSizeValue * 1.2f
            || totalDis < (itemSizeValue * (1 + maxLeftCount * 2 + maxRightCount)))
        {
            SetElementTooFewToLoop(true);
        }
        else
        {
            SetElementTooFewToLoop(false);

            float fNum = totalDis / itemSizeValue;
            int hNum = Mathf.FloorToInt(fNum - maxLeftCount * 2 - maxRightCount);

            // Near the start (cur above about -97 in the example), the offset grows by one: the
            // last item is moved to the front and the container is pushed one pitch back.
            if (cur > -maxLeftCount * itemSizeValue)
            {
                ChangeItemOffset(hNum);
            }
            else if (cur < -containerSize + scrollViewSize + maxRightCount * itemSizeValue)
            {
                ChangeItemOffset(-hNum);
            }
        }
    }

    /// <summary>
    /// Takes effect on the next slow-inertia frame in Update.
    /// </summary>
    public void SetStickCurrentItem(bool val)
    {
        stickCurrentItem = val;
    }

    // 如果窗口大小没有确定，这里可能会有问题
    void RefreshEmptyObjectSize(bool runNow = false)
    {
        // Without spacers, both are hidden and the container length is recomputed from the items
        // alone. Sizing the spacers is deferred until the view has a real size, and also needs a
        // saved item size.
        if (!addEmptyObject)
        {
            headEmptyObj.SetActive(false);
            tailEmptyObj.SetActive(false);
            RefreshContainerSize();
            return;
        }
        if (runNow)
        {
            if (!saveItemSize)
            {
                return;
            }
            if (!IsAddEmptyObject())
            {
                return;
            }

            headEmptyObj.SetActive(true);
            tailEmptyObj.SetActive(true);
            Vector2 scrollViewSize = GetScrollViewSize();
            float viewLength = GetSizeValue(scrollViewSize);
            float itemLength = GetSizeValue(itemSize);

            LayoutElement headLayoutElement = this.headLayoutElement;
            HorizontalOrVerticalLayoutGroup layoutGroup = GetContainerLayoutGroup();
            float itemGap = layoutGroup.spacing;

            if (centerItemAtCenter)
            {
                // Example: view 600, item 100, gap 10 gives spacers of 240. The first item's
                // center then sits at 240+10+50=300, the view's middle.
                float emptyLength = viewLength / 2 - itemLength / 2 - itemGap;
                SetEmptyObjectSize(emptyLength, emptyLength);
            }
            else
            {
                // Example: centerItemIndex 1, view 600, item 100, gap 10 gives head 90 and tail
                // 390. The head spacer plus its gap spans one item, so item 0 can sit in slot 1.
                SetEmptyObjectSize(itemLength * centerItemIndex - itemGap, viewLength - itemLength * (centerItemIndex + 1) - itemGap);
            }
        }
        else
        {
            AddWaitForScrollViewSizeFunc(() =>
            {
                RefreshEmptyObjectSize(true);
            });
        }
    }

    /// <summary>
    /// Writes the lengths into the axis-matching min size, then resizes the container to fit them.
    /// </summary>
    void SetEmptyObjectSize(float head, float tail)
    {
        LayoutElement headLayoutElement = this.headLayoutElement;
        LayoutElement tailLayoutElement = this.tailLayoutElement;
        switch (moveDirection)
        {
            case Direction.HORIZONTAL:
                headLayoutElement.minWidth = head;
                tailLayoutElement.minWidth = tail;
                break;
            case Direction.VERTICAL:
                headLayoutElement.minHeight = head;
                tailLayoutElement.minHeight = tail;
                break;
        }
        RefreshContainerSize();
    }
    /// <summary>
    /// Reads back the length stored by SetEmptyObjectSize for the current axis.
    /// </summary>
    float GetHeadEmptyObjectLength()
    {
        LayoutElement headLayoutElement = this.headLayoutElement;
        return moveDirection == Direction.HORIZONTAL ? headLayoutElement.minWidth : headLayoutElement.minHeight;
    }

    float GetTailEmptyObjectLength()
    {
        LayoutElement tailLayoutElement = this.tailLayoutElement;
        return moveDirection == Direction.HORIZONTAL ? tailLayoutElement.minWidth : tailLayoutElement.minHeight;
    }

    /// <summary>
    /// Queues until the view has a size, then centers item 1. That CenterOnItem queues again, and
    /// the same Update drain runs it.
    /// </summary>
    public void ResetPositionAsNoEmptyObject(bool noAnimation = false, bool runNow = false)
    {
        if (runNow)
        {
            CenterOnItem(1);
        }
        else
        {
            AddWaitForScrollViewSizeFunc(() =>
            {
                ResetPositionAsNoEmptyObject(noAnimation, true);
            });
        }
    }

    /// <summary>
    /// Position of an item's center within the container: head spacer, its gap, the preceding items
    /// and their gaps, and half an item. Example: head 240, gap 10, item 100, index 2 gives
    /// 240+10+250+20=520.
    /// </summary>
    float GetItemCenterPositionValue(int index)
    {
        if (!saveItemSize)
        {
            return 0.0f;
        }
        return GetHeadEmptyObjectLength() + (addEmptyObject ? GetContainerLayoutGroup().spacing : 0) + (index + 0.5f) * GetSizeValue(itemSize) + index * GetContainerLayoutGroup().spacing;
    }

    /// <summary>
    /// Rejects any move into AUTO_MOVE unless the view is coming from DRAG.
    /// </summary>
    bool CheckStateSwitchAvaliable(State ori, State cur)
    {
        if (ori != State.DRAG && cur == State.AUTO_MOVE)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Leaving the low-speed flags on entering a tween or a drag makes a later snap wait a fresh
    /// 0.1 s.
    /// </summary>
    void ChangeState(State state)
    {
        if (state == State.NULL)
        {
            Debug.LogWarning("impossible, check code");
            return;
        }

        if (state == currentState)
        {
            return;
        }

        if (!CheckStateSwitchAvaliable(currentState, state))
        {
            return;
        }

        State oriState = currentState;
        currentState = state;

        if (currentState == State.MOVE_TO_TARGET || currentState == State.DRAG)
        {
            LeaveAutoMoveLowStatus();
        }

        if (onStateChanged != null)
        {
            onStateChanged(oriState, currentState);
        }
    }

    public State GetState()
    {
        return currentState;
    }

    /// <summary>
    /// Returns the container position that puts items[index] at the snap point, in logical units.
    /// Negative indices are raised to 0, and 0 is returned before any item size is known.
    /// </summary>
    float GetContainerTarget(int index)
    {
        if (index < 0)
        {
            index = 0;
        }

        if (!saveItemSize)
        {
            return 0.0f;
        }

        float val = 0;
        if (centerItemAtCenter)
        {
            float itemCenter = GetItemCenterPositionValue(index);
            float middleHeight = GetSizeValue(GetScrollViewSize()) / 2;
            // Example: view 600 with item center 520 gives 300-520=-220.
            val = middleHeight - itemCenter;
        }
        else
        {
            float spacing = GetContainerLayoutGroup().spacing;
            int centerItemIndex = BasicFunc.Clamp<int>(this.centerItemIndex, 0, container.transform.childCount - 1);

            // Example: index 3, item 100, spacing 10, head spacer 90 and centerItemIndex 1 give
            // 350+30+10+90=480. The slot center is 150+10=160, so the result is -320.
            float itemHeadPos = (index + 0.5f) * GetSizeValue(itemSize) + index * spacing;
            if (addEmptyObject)
            {
                itemHeadPos += spacing + GetLayoutElementMinValue(headLayoutElement);
            }
            val = -(itemHeadPos - (centerItemIndex + 0.5f) * GetSizeValue(itemSize) - centerItemIndex * spacing);
        }

        // While looping, the target also exists one container length either way. The copy nearest
        // the current position is chosen, so the tween takes the short way round.
        if (IsLoop())
        {
            const int rotateTimes = 3;
            float[] values = new float[rotateTimes];
            float containerSize = GetSizeValue(GetContainerSize());
            float curContainerPosition = GetContainerPosition();
            values[0] = val - containerSize;
            values[1] = val;
            values[2] = val + containerSize;
            float minDis = -1;
            int minIndex = -1;
            for (int i = 0; i < values.Length; i++)
            {
                float dis = Mathf.Abs(values[i] - curContainerPosition);
                if (minIndex == -1 || minDis > dis)
                {
                    minDis = dis;
                    minIndex = i;
                }
            }
            val = values[minIndex];
        }

        return val;
    }

    //other mannual change the value, by throw,lerp etc.
    float GetContainerPosition()
    {
        // Raw position plus itemOffset pitches, which keeps the logical position stable when
        // siblings rotate. Example: raw -330 with offset 3 and pitch 110 gives 0.
        return GetPositionValue(BasicFunc.GetPosition(container)) + itemOffset * (GetSizeValue(itemSize) + GetContainerLayoutGroup().spacing);
    }

    //returns the offset of current center item, if > 0 move up container, else move down container
    public int GetCurrentCenter(out float offset)
    {
        // Returns -1 with offset 0 when empty. Otherwise it returns the index into items whose
        // centering move has the smallest magnitude.
        if (items.Count == 0)
        {
            offset = 0;
            return -1;
        }

        // Container length, used as the wrap distance when comparing items in loop mode.
        float height = GetSizeValue(GetContainerSize());
        float cur = GetContainerPosition();

        var cnt = items.Count;
        var minOffset = .0f;
        var minIndex = -1;
        for (int i = 0; i < cnt; i++)
        {
            var item = items[i];
            float[] compareOffsets;
            int index;
            // ①计算当前元素偏离中心位置的距离
            compareOffsets = new float[2];
            index = 0;
            // 容器原点不动的情况下， 容器的这个元素自身的位置的修改值，需要把该元素修改到窗口中心点
            compareOffsets[index++] = GetContainerTarget(i) - cur;
            // In loop mode the same item is also tried one container length away the other way.
            // Example: a direct move of -900 in a 1000 container also offers +100, which wins.
            if (loop)
            {
                if (compareOffsets[0] < 0)
                {
                    // 可以向右偏，farestposition-position就能正确的取正值
                    compareOffsets[index++] = height + compareOffsets[0];
                }
                else
                {
                    // 向左的时候要取负值就减去
                    compareOffsets[index++] = compareOffsets[0] - height;
                }
            }

            // 如果cur > target，表示，需要将容器向下偏（偏回去）成为候选值的缩减距离
            for (int j = 0; j < index; j++)
            {
                // Earlier items win ties, because the comparison is strict.
                if (minIndex == -1 || Mathf.Abs(minOffset) > Mathf.Abs(compareOffsets[j]))
                {
                    minIndex = i;
                    minOffset = compareOffsets[j];
                }
            }
        }
        // itemOffset 设备自身数据针对items数组的偏移量参考 RefreshSiblingIndex()
        int index2 = minIndex;
        float minTarget = GetContainerTarget(minIndex);
        offset = minOffset;
        return index2;
    }

    float GetOneStepMoveDistance(float cur, float tar, float deltaTime, out bool over)
    {
        // Speed is the remaining distance divided by 0.1 s, but never below 100 px/s, and the last
        // step is trimmed to land exactly. Example: 300 px left at 1/60 s gives a 50 px step. With
        // 5 px left, the floor gives about 1.7 px.
        over = false;
        float offset = 0;
        if (tar > cur)
        {
            offset = Mathf.Max(MIN_TARGET_MOVE_PIXEL_PER_S, (tar - cur) / MOVE_SPEED_RATE) * deltaTime;//move up
            if (cur + offset >= tar)
            {
                offset = tar - cur;
                over = true;
            }
        }
        else
        {
            offset = -Mathf.Max(MIN_TARGET_MOVE_PIXEL_PER_S, (cur - tar) / MOVE_SPEED_RATE) * deltaTime;
            if (cur + offset <= tar)
            {
                offset = tar - cur;
                over = true;
            }
        }
        return offset;
    }

    void SaveItemSize(GameObject item)
    {
        // Only the first item added is measured. Later items are assumed to match it.
        if (saveItemSize)
        {
            return;
        }
        LayoutElement layoutElement = item.GetComponent<LayoutElement>(); //依赖还LayoutElement
        float width = layoutElement.minWidth;
        float height = layoutElement.minHeight;
        itemSize = new Vector2(width, height);
        saveItemSize = true;

        // Spacer sizes depend on the item size, so they are recomputed once it is known.
        RefreshEmptyObjectSize();
    }

    /// <summary>
    /// Without runNow the request is queued until the view has a size. With rightNow the container
    /// jumps immediately, otherwise it tweens. The index is clamped into the items range.
    /// </summary>
    public void CenterOnItem(int index, bool rightNow = false, bool runNow = false)
    {
        if (items.Count == 0)
        {
            return;
        }

        if (runNow)
        {
            targetIndex = BasicFunc.Clamp<int>(index, 0, items.Count - 1);
            float containerTarget = GetContainerTarget(targetIndex);
            if (rightNow)
            {
                // The difference is taken in logical units, and ContainerPositionMove applies it
                // to the raw position. This is valid because itemOffset stays the same during the
                // jump.
                ContainerPositionMove(containerTarget - GetContainerPosition());
            }
            else
            {
                ChangeTargetValue(containerTarget);
            }
        }
        else
        {
            AddWaitForScrollViewSizeFunc(() =>
            {
                CenterOnItem(index, rightNow, true);
            });
        }
    }

    /// <summary>
    /// Clamped to [-(content length - view length), 0] unless looping. Example: content 1040, view
    /// 600 gives [-440, 0]. When the content is shorter than the view, both bounds are 0. The
    /// caller's runNow is ignored on the first pass, because the call goes through the queue.
    /// </summary>
    void ChangeTargetValue(float targetValue, bool runNow = false)
    {
        if (items.Count == 0)
        {
            return;
        }

        if (runNow)
        {
            float containerSize = GetSizeValue(GetContainerSize());
            float scrollViewSize = GetSizeValue(GetScrollViewSize());
            float farest = -(containerSize - scrollViewSize);
            float nearest = 0;
            farest = Mathf.Min(farest, nearest);
            if (!IsLoop())
            {
                targetValue = BasicFunc.Clamp<float>(targetValue, farest, nearest);
            }

            {
                movingToTarget = true;
                this.targetValue = targetValue;
            }
        }
        else
        {
            AddWaitForScrollViewSizeFunc(() =>
            {
                ChangeTargetValue(targetValue, true);
            });
        }
    }

    /// <summary>
    /// Parents the item, records it, measures it if it is the first, re-applies the rotation to
    /// sibling order, and resizes the container.
    /// </summary>
    public void AddItem(GameObject item)
    {
        BasicFunc.SetParent(item, container);
        items.Add(item);
        SaveItemSize(item);
        OnItemAdded();
        RefreshContainerSize();
    }

    void OnItemAdded()
    {
        RefreshSiblingIndex();
    }

    /// <summary>
    /// Looping is active only when enabled and CheckLoop found enough items.
    /// </summary>
    bool IsLoop()
    {
        return loop && (!elementTooFewToLoop);
    }

    /// <summary>
    /// Each item's sibling slot is its list index shifted by itemOffset. Example: 3 items with
    /// offset 1 puts items[2] first. The spacers are then forced to the very front and end.
    /// </summary>
    void RefreshSiblingIndex()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].transform.SetSiblingIndex(((i + itemOffset + items.Count) % items.Count));
        }

        CreateEmptyObject();
        headEmptyObj.transform.SetSiblingIndex(0);
        tailEmptyObj.transform.SetSiblingIndex(999999);
    }

    /// <summary>
    /// Position among all container children, spacers included, so it is not an index into items.
    /// Here it serves as an existence check.
    /// </summary>
    int GetIndex(GameObject item)
    {
        for (int i = 0, count = container.transform.childCount; i < count; i++)
        {
            if (container.transform.GetChild(i).gameObject == item)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Logs an error and returns false when the item is not under the container. Otherwise it
    /// destroys the item and re-targets if the removed item was the centered one.
    /// </summary>
    public bool RemoveItem(GameObject item)
    {

        int index = GetIndex(item);
        if (index == -1)
        {
            Debug.LogError("item doesn't exist!");
            return false;
        }
        Destroy(item);
        items.Remove(item);
        OnItemRemoved();
        return true;
    }

    /// <summary>
    /// Destroys every tracked item. The spacers are not in items and survive.
    /// </summary>
    public void RemoveAllItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            Destroy(items[i]);
        }
        items.Clear();
        OnItemRemoved();
    }

    /// <summary>
    /// Shrinks the container. If the target index fell off the end, the view re-centers on the new
    /// last item.
    /// </summary>
    void OnItemRemoved()
    {
        RefreshContainerSize();
        if (items.Count == 0)
        {
            targetIndex = -1;
            movingToTarget = false;
        }
        else
        {
            if (targetIndex >= items.Count) // the last item is targeted
            {
                CenterOnItem(items.Count - 1);
            }
        }
    }

    /// <summary>
    /// Length is the items plus the gaps between them, plus both spacers and their two gaps when
    /// spacers are on. Example: 5 items of 100, spacing 10 and spacers of 240 give
    /// 500+40+480+20=1040.
    /// </summary>
    void RefreshContainerSize()
    {
        if (!saveItemSize)
        {
            return;
        }
        float headEmptyObjectLength = GetHeadEmptyObjectLength();
        float tailEmptyObjectLength = GetTailEmptyObjectLength();
        float containerLength = GetSizeValue(itemSize) * items.Count;
        float length = containerLength;
        if (IsAddEmptyObject())
        {
            length += headEmptyObjectLength + tailEmptyObjectLength;
        }

        HorizontalOrVerticalLayoutGroup layoutGroup = GetContainerLayoutGroup();
        // A missing layout group counts as zero spacing here.
        float spacing = layoutGroup == null ? 0 : layoutGroup.spacing;
        length += spacing * (items.Count - 1);
        if (IsAddEmptyObject())
        {
            length += spacing * 2;
        }
        switch (moveDirection)
        {
            case Direction.HORIZONTAL:
                BasicFunc.SetWidth(container, length);
                break;
            case Direction.VERTICAL:
                BasicFunc.SetHeight(container, length);
                break;
        }
    }

    /// <summary>
    /// Indexes container children in their rotated order, spacers included, so index 0 is the head
    /// spacer whenever it exists.
    /// </summary>
    public GameObject GetItem(int index)
    {
        if (index < 0 || index >= container.transform.childCount)
        {
            Debug.LogError("invalid index " + index);
            return null;
        }
        return container.transform.GetChild(index).gameObject;
    }

    public int GetItemCount()
    {
        return items.Count;
    }

    /// <summary>
    /// IsScrolling stays true until this much has passed on TimeManager's launch clock since the
    /// last vertical wheel event.
    /// </summary>
    const long SCROLL_END_DELAY_TIME = 100;
    long lastScrollTime;
    bool IsScrolling()
    {
        return Singleton<TimeManager>.GetInstance().GetAppLaunchTime() < lastScrollTime + SCROLL_END_DELAY_TIME;
    }


    bool isDragging = false;
    bool IsDragging()
    {
        return isDragging;
    }

    #region IBeginDragHandler, IDragHandler，IEndDragHandler(触控版)
    /// <summary>
    /// Reset on each drag start and end. While it is false, OnDrag keeps testing the thresholds.
    /// </summary>
    bool dragDirectionDecided = false;//是否决定滑动方向为本listview方向：用于支持内外两重scrollview均存在拖拉行为时的相互切换（由于同时监听内外两个scrollview，往往会导致内外行为同时发生，或者只触发单个行为的状态切换）
    GameObject parentTouchGameObject;
    public void SetParentTouchGameObject(GameObject obj)
    {
        parentTouchGameObject = obj;
    }

    bool touchParent = false;
    Vector2 pressPosition;
    Vector2 lastDragDelta;

    PointerEventData latestDragEventData = null;
    /// <summary>
    /// Records the drag start. Direction is not known yet, so lastDragDelta is cleared until OnDrag
    /// decides.
    /// </summary>
    public void OnBeginDrag(PointerEventData data)
    {
        Debug.Log(moveDirection + " scrollview  OnBeginDrag ");
        //本次操作开始
        latestDragEventData = data;
        dragDirectionDecided = false;
        isDragging = true;
        touchParent = false;
        pressPosition = data.pressPosition;
        lastDragDelta = Vector2.zero;
    }
    /// <summary>
    /// Decides once per drag, when the pointer leaves the 10 by 20 px dead zone. For a horizontal
    /// view, dragMyself is set when the vertical travel is over 20 px and larger than the
    /// horizontal, and the drag is then handed to the parent.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        latestDragEventData = data;
        if (!dragDirectionDecided)
        {
            PointerEventData eventData = data;
            Vector2 delta = eventData.position - eventData.pressPosition;
            Debug.Log(moveDirection + " drag x : " + delta.x);

            //拖动距离过短直接带走
            if (Mathf.Abs(delta.x) < dragThresholdX && Mathf.Abs(delta.y) < dragThresholdY)
            {
                return;
            }

            //拉动判定：指定方向上的操作优先级大于另一方向的优先级
            //H滚动条
            //      水平滚动条y  <= 20  ||  水平滚动条 <= y 
            //V滚动条
            //      垂直滚动条x  <= 10  ||  垂直滚动条 <= x 
            bool dragMyself = false;
            switch (moveDirection)
            {
                case Direction.HORIZONTAL:
                    dragMyself |= Mathf.Abs(delta.y) > dragThresholdY && Mathf.Abs(delta.y) > Mathf.Abs(delta.x);
                    break;
                case Direction.VERTICAL:
                    dragMyself |= Mathf.Abs(delta.x) > dragThresholdX && Mathf.Abs(delta.x) > Mathf.Abs(delta.y);
                    break;
            }

            float deltaX = delta.x;
            float deltaY = delta.y;
            switch (moveDirection)
            {
                case Direction.HORIZONTAL:
                    deltaY = 0;
                    break;
                case Direction.VERTICAL:
                    deltaX = 0;
                    break;
            }
            // Only the component along this view's axis is kept. OnEndDrag uses it as a fling when
            // the ScrollRect has no velocity.
            lastDragDelta = new Vector2(deltaX, deltaY);

            dragDirectionDecided = true;
            if (iAmSurePlayerWantToOperateThisScrollViewCallBack != null)
            {
                iAmSurePlayerWantToOperateThisScrollViewCallBack();
            }
            if (dragMyself)
            {

                lastDragDelta = Vector2.zero;

                // Pointing pointerDrag at the parent makes later drag events go to it. Its
                // ScrollRect and ScrollView are started and fed this event, and this view's drag
                // is ended.
                if (parentTouchGameObject)
                {
                    touchParent = true;
                    eventData.pointerDrag = parentTouchGameObject;
                    parentTouchGameObject.GetComponent<ScrollRect>().OnBeginDrag(eventData);
                    parentTouchGameObject.GetComponent<ScrollView>().OnBeginDrag(eventData);
                    parentTouchGameObject.GetComponent<ScrollRect>().OnDrag(eventData);
                    parentTouchGameObject.GetComponent<ScrollView>().OnDrag(eventData);
                    gameObject.GetComponent<ScrollRect>().OnEndDrag(eventData);
                    gameObject.GetComponent<ScrollView>().OnEndDrag(eventData);
                }
            }
        }
    }

    const float dragThresholdX = 10;
    const float dragThresholdY = 20;
    public void OnEndDrag(PointerEventData data)
    {
        Debug.Log(moveDirection + " scrollview  OnEndDrag ");
        if (!dragDirectionDecided)
        {
            if (iAmSurePlayerWantToOperateThisScrollViewCallBack != null)
            {
                iAmSurePlayerWantToOperateThisScrollViewCallBack();
            }
        }
        ScrollRect scrollRect = gameObject.GetComponent<ScrollRect>();
        // When the ScrollRect ended with no inertia of its own, a fling is built from the decided
        // drag delta. Example: an x delta of 30 gives 1500, and 120 would be clamped to 4500.
        if (scrollRect.inertia)
        {
            if (scrollRect.velocity.magnitude < 0.001f)
            {
                int maxV = 4500;
                Vector3 v3 = new Vector3(Mathf.Clamp(lastDragDelta.x * TOUCH_BOUND_DIS, -maxV, maxV), Mathf.Clamp(lastDragDelta.y * TOUCH_BOUND_DIS, -maxV, maxV), 0);
                scrollRect.velocity = v3;
                Debug.Log(moveDirection + " manually set speed :" + scrollRect.velocity);
            }
        }

        latestDragEventData = data;
        dragDirectionDecided = false;
        isDragging = false;
    }
    #endregion


    #region IScrollHandler，IEndDragHandler(PC版)，PC下因为所有state均需要OnScroll处理，可以省不少事
    public void OnScroll(PointerEventData data)
    {
        PointerEventData eventData = data;
        if (moveDirection == Direction.HORIZONTAL)
        {
            // A horizontal list forwards every wheel event to its parent; without a parent set,
            // the wheel does nothing here.
            if (parentTouchGameObject)
            {
                parentTouchGameObject.GetComponent<ScrollRect>().OnScroll(eventData);
                parentTouchGameObject.GetComponent<ScrollView>().OnScroll(eventData);
            }
        }
        else
        {
            // Vertical views only record the time, so Update treats the wheel as a drag for
            // SCROLL_END_DELAY_TIME and any snap or tween waits.
            lastScrollTime = Singleton<TimeManager>.GetInstance().GetAppLaunchTime();
        }
    }

    #endregion

    #region WaitForScrollViewSizeFunc

    // 延迟执行，等待窗口大小确定后再执行
    Queue<BasicDelegateV> waitForScrollViewSizeFunc = new Queue<BasicDelegateV>();

    /// <summary>
    /// Calls run in FIFO order from Update once the view is longer than one pixel along its axis.
    /// After that, each queued call runs on the next Update.
    /// </summary>
    void AddWaitForScrollViewSizeFunc(BasicDelegateV func)
    {
        waitForScrollViewSizeFunc.Enqueue(func);
    }
    #endregion
}
