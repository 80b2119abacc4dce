/*
 * Animates currency and energy gains and costs on the top bar and applies the amounts to the local
 * player info. CurrencyAddStart records a start point in this rect's local space, along with the
 * time. CurrencyAddEnd then either flies particle objects from that point to the coin, diamond or
 * energy slot, with each particle adding its share when it arrives, or plays a reduce trigger for
 * negative amounts. If the bar is inactive, the start is over five seconds old or the amount is
 * zero, the amount is applied at once with no flight.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TopBarAnimation : MonoBehaviourExtend
{
    public enum TargetType
    {
        Coin,
        Diamond,
        Energy,
    }

    [SerializeField]
    GameObject m_coinFlying;
    [SerializeField]
    GameObject m_diamondFlying;
    [SerializeField]
    GameObject m_energyFlying;
    [SerializeField]
    GameObject m_coinConsumeArea;
    [SerializeField]
    GameObject m_diamondConsumeArea;
    [SerializeField]
    GameObject m_energyConsumeArea;
    [SerializeField]
    GameObject m_consumeAnimation;
    [SerializeField]
    GameObject m_staminaCountDown;
    [SerializeField]
    Animator m_coinPanelAnimator;
    [SerializeField]
    Animator m_playerPointAnimator;

    /// <summary>
    /// Fixed local positions that each kind of particle flies to.
    /// </summary>
    Vector2 EnergyPos = new Vector2(-280f, -44);
    Vector2 CoinPos = new Vector2(-80, -44);
    Vector2 DiamondPos = new Vector2(136, -44);

    /// <summary>
    /// Set by each CurrencyAddStart and read by the next CurrencyAddEnd, so a newer start
    /// overwrites an older one.
    /// </summary>
    Vector2 startPosition = Vector2.zero;
    float startTime;

    void Awake()
    {
        RegisterEvent(EventSignal.CurrencyAddStart, OnCurrencyAddStart);
        RegisterEvent(EventSignal.CurrencyAddEnd, OnCurrencyAddEnd);
    }

    protected void OnDisable()
    {
    }

    public void OnCurrencyAddStart(BaseObject obj)
    {
        Vector3 sp = (obj as SimpleObject<Vector3>).val;
        // World position goes to screen space, then into this rect's local space, and is then
        // raised by half the rect's height.
        Vector3 p = Camera.main.WorldToScreenPoint(sp);
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 v = BasicFunc.GetScreenPostion(p, Camera.main, rt);
        v += new Vector2(0f, rt.sizeDelta.y / 2);
        startPosition = v;
        this.startTime = Time.time;
    }

    public void OnCurrencyAddEnd(BaseObject obj)
    {
        SimpleObject<TargetType, int> info = obj as SimpleObject<TargetType, int>;
        TargetType type = info.val0;
        int addCount = info.val1;
        // While the bar is inactive nothing is animated; the amount is applied straight away.
        if (!gameObject.activeSelf)
        {
            SetAddData(type, addCount);
            return;
        }

        if (addCount >= 0)
        {
            // The coroutine runs on GlobalBehaviour, so deactivating this bar partway through does
            // not stop the remaining particles or their adds.
            GlobalBehaviour.GetInstance().StartCoroutine(AddCurrencyAnimation(type, addCount));
        }
        else
        {
            CostCurrencyAnimation(type, addCount);   
        }
    }

    IEnumerator AddCurrencyAnimation(TargetType type, int addCount)
    {
        // A start older than 5 seconds, or a zero amount, skips the flight and applies the amount
        // directly.
        if (Time.time - startTime > 5f || addCount == 0)
        {
            SetAddData(type, addCount);
            yield break;
        }

        GameObject prefab = m_coinFlying;
        Vector2 targetPos = CoinPos;
        switch (type)
        {
            case TargetType.Coin:
                prefab = m_coinFlying;
                targetPos = CoinPos;
                break;
            case TargetType.Diamond:
                prefab = m_diamondFlying;
                targetPos = DiamondPos;
                break;
            case TargetType.Energy:
                prefab = m_energyFlying;
                targetPos = EnergyPos;
                break;
        }

        int count = CalcParticleCount(type, addCount);

        int addPerParticle = addCount / count;
        // The remainder goes to the last particle so the shares add up to addCount; for example,
        // 2503 coins makes 5 particles of 500, 500, 500, 500 and 503.
        int lastAdd = addCount % count + addPerParticle;

        Vector2 position = startPosition;

        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(prefab);
            BasicFunc.SetParent(go, gameObject);

            go.GetComponent<RectTransform>().localPosition = position;

            int thisAddCount = addPerParticle;
            if (i == count - 1)
            {
                thisAddCount = lastAdd;
            }
            
            PlayBezierAnim(go, position, targetPos, type, thisAddCount, i == 0);
            // Particles spawn 0.1 seconds apart, so 10 particles take about 0.9 seconds to launch.
            yield return new WaitForSeconds(.1f);
            
        }
    }

    private int CalcParticleCount(TopBarAnimation.TargetType type, int addCount)
    {
        int result = 0;
        switch (type)
        {
            // Coin tiers: under 1000 gives 3 particles, under 10000 gives 5, under 60000 gives 8,
            // and anything else gives 10.
            case TargetType.Coin:
                if (addCount < 3)
                {
                    result = addCount;
                }
                if (addCount < 1000)
                {
                    result = 3;
                }
                else if (addCount < 10000)
                {
                    result = 5;
                }
                else if (addCount < 60000)
                {
                    result = 8;
                }
                else
                {
                    result = 10;
                }
                break;
            // Diamond tiers: under 30 gives 3, under 200 gives 5, under 500 gives 8, and anything
            // else gives 10.
            case TargetType.Diamond:
                if (addCount < 3)
                {
                    result = addCount;
                }
                if (addCount < 30)
                {
                    result = 3;
                }
                else if (addCount < 200)
                {
                    result = 5;
                }
                else if (addCount < 500)
                {
                    result = 8;
                }
                else
                {
                    result = 10;
                }
                break;
            // Energy uses one particle per point up to 9, so 4 energy gives 4 particles of 1 each;
            // 10 or more gives 10.
            case TargetType.Energy:
                if (addCount < 10)
                {
                    result = addCount;
                }
                else
                {
                    result = 10;
                }
                break;
        }
        return result;
    }

    private void PlayBezierAnim(GameObject go, Vector2 p0, Vector2 p1, TargetType type, int thisAddCount, bool isFirstOne)
    {
        // The curve's middle point sits 10% of the way from start to target, plus a random offset
        // of x in -300..299 and y in -400..-101 at z -1000. When a particle arrives, its share is
        // applied and the panel trigger plays, and only the first particle also plays the particle
        // trigger.
        go.GetComponent<BezierObject>().StartAnimation(p0, Vector3.Lerp(p0, p1, .1f) + new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-400, -100), -1000f), p1, () =>
        {
            SetAddData(type, thisAddCount);
            PlayAddCoinAnim(type);
            if (isFirstOne)
            {
                PlayAddCoinParticle(type);
            }
        }, 200f);
        // The currency sound plays once per particle, at launch.
        SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiCurrencyOs());
    }

    void PlayAddCoinAnim(TargetType type)
    {
        switch (type)
        {
            case TargetType.Coin:
                m_coinPanelAnimator.SetTrigger("diamond");
                break;
            case TargetType.Diamond:
                m_coinPanelAnimator.SetTrigger("coin");
                break;
            case TargetType.Energy:
                m_playerPointAnimator.SetTrigger("playpoint");
                break;
        }
    }

    void PlayAddCoinParticle(TargetType type)
    {
        switch (type)
        {
            case TargetType.Coin:
                m_coinPanelAnimator.SetTrigger("getcoin");
                break;
            case TargetType.Diamond:
                m_coinPanelAnimator.SetTrigger("getdiamond");
                break;
            case TargetType.Energy:
                m_playerPointAnimator.SetTrigger("getplaypoint");
                break;
        }
    }

    void CostCurrencyAnimation(TargetType type, int addCount)
    {
        switch (type)
        {
            case TargetType.Coin:
                m_coinPanelAnimator.SetTrigger("coinreduce");
                break;
            case TargetType.Diamond:
                m_coinPanelAnimator.SetTrigger("diamondreduce");
                break;
            case TargetType.Energy:
                m_playerPointAnimator.SetTrigger("reduce");
                break;
        }
        // addCount is negative here, so the applied amount lowers the stored value.
        SetAddData(type, addCount);
    }

    void SetAddData(TargetType type, int addCount)
    {
        switch (type)
        {
            case TargetType.Coin:
                // Amounts are added straight onto the current player's info; energy changes also
                // make StaminaManager check its state.
                Singleton<UserManager>.GetInstance().CurrentUserPlayer.PlayerInfo.JDCoin += addCount;
                break;
            case TargetType.Diamond:
                Singleton<UserManager>.GetInstance().CurrentUserPlayer.PlayerInfo.Diamand += addCount;
                break;
            case TargetType.Energy:
                Singleton<UserManager>.GetInstance().CurrentUserPlayer.PlayerInfo.Energy += addCount;
                Singleton<StaminaManager>.GetInstance().CheckState();
                break;
        }
    }
}
