/*
 * Tracks energy regeneration on the client between server updates. StaminaSetting holds the
 * regeneration rules read from JSON. RefreshStaminaInfo recomputes the energy and the seconds to
 * the next gain from server data, then CheckState picks the Increasing or Full state. While
 * Increasing, a one-second timer counts m_timeToNextUpdate down and adds DeltaAmount each time it
 * reaches zero, broadcasting StaminaTimeChanged on every tick. Pausing the app stops the
 * countdown, and resuming credits the intervals that passed.
 */
using System;
using UnityEngine;
using Assets.Scripts.UI.Page;
using System.Timers;
using JalveVia;

public class StaminaSetting
{
    public CostData costData;

    public int TouchCost = 1;
    public int DanceReward = 1;
    public int DanceRewardCap = 10;
    public int DeltaIntervalSec = 600;
    public int DeltaAmount = 1;
    public int BuyAmount = 1;

    public StaminaSetting()
    {

    }
    /// <summary>
    /// Keys missing from the JSON become 0, not the field defaults. A DeltaIntervalSec of 0 makes
    /// RefreshStaminaInfo return without doing anything.
    /// </summary>
    public StaminaSetting(LitJson.JsonData data)
    {
        TouchCost = BasicFunc.readAsInt(data, "TouchCost", 0);
        DanceReward = BasicFunc.readAsInt(data, "DanceReward", 0);
        DanceRewardCap = BasicFunc.readAsInt(data, "DanceRewardCap", 0);
        DeltaIntervalSec = BasicFunc.readAsInt(data, "DeltaIntervalSec", 0);
        DeltaAmount = BasicFunc.readAsInt(data, "DeltaAmount", 0);
        BuyAmount = BasicFunc.readAsInt(data, "BuyAmount", 0);

        costData = new CostData(BasicFunc.readJson(data, "Price"));
    }
};

/// <summary>
/// Regenerates energy client-side with a one-second System.Timers.Timer. Its Elapsed handler runs
/// on a thread-pool thread, not the Unity main thread, and hands each tick to the main thread.
/// </summary>
public class StaminaManager : Singleton<StaminaManager>
{
    private Timer m_loopTimer;

    /// <summary>
    /// Seconds until the next gain; holds Int32.MaxValue once the state has become Full.
    /// </summary>
    private int m_timeToNextUpdate;

    private StaminaSetting m_staminaSetting = new StaminaSetting();
    public StaminaSetting Setting
    {
        get { return m_staminaSetting; }
    }
    public void InitStaminaSetting(LitJson.JsonData data)
    {
        m_staminaSetting = new StaminaSetting(data);
    }

    public enum State { Increasing, Full, Unknown }
    State m_state = State.Unknown;
    private int m_energyDanceReward;

    public int TimeToNextUpdate
    {
        get
        {
            if (m_state == State.Full)
            {
                // Reports Int32.MaxValue while Full, whatever count is stored.
                return Int32.MaxValue;
            }
            return m_timeToNextUpdate;
        }
    }

    public int TimeToNextUpdateNoMatterState
    {
        get
        {
            return m_timeToNextUpdate;
        }
    }

    public void RefreshStaminaInfo(LitJson.JsonData data)
    {
        // Only data that carries the energy (the profile, an energy change) restarts the count.
        if (!data.ContainsKey("Energy") || m_staminaSetting.DeltaIntervalSec <= 0)
        {
            return;
        }

        if (m_loopTimer != null)
        {
            // The running timer is stopped so no tick lands during the recomputation. CheckState
            // below starts a new one if energy is still increasing.
            m_loopTimer.Enabled = false;
        }

        m_energyDanceReward = BasicFunc.readAsInt(data, "EnergyDanceReward", 0);

        long updateTime = BasicFunc.readAsLong(data, "EnergyUpdateTime", 0);
        var nowTime = Singleton<TimeManager>.GetInstance().GetServerTime();
        // Example: an interval of 600 s and 1,500 s since EnergyUpdateTime give 1500 % 600 = 300,
        // so 300 s remain. If server time is behind the update time, the remainder is negative and
        // the clamp caps the result at the interval: -100 gives 700, clamped to 600.
        int tmp = (int)((nowTime - updateTime) / 1000) % m_staminaSetting.DeltaIntervalSec;
        m_timeToNextUpdate = Mathf.Clamp(m_staminaSetting.DeltaIntervalSec - tmp, 0, m_staminaSetting.DeltaIntervalSec);
        if (m_timeToNextUpdate == 0)
        {
            m_timeToNextUpdate = m_staminaSetting.DeltaIntervalSec;
        }
        // Adds the whole intervals that passed since the server time, up to EnergyCap; energy
        // already above the cap (bought) stays as it is.
        long energy = BasicFunc.readAsLong(data, "Energy", 0);
        long cap = UserManager.GetInstance().GetPlayerInfo().EnergyCap;
        if (energy < cap)
        {
            // Example: energy 5, cap 20, 1,500 s elapsed, interval 600 and amount 1 give 1500 /
            // 600 = 2 intervals, so energy becomes 7.
            energy = Math.Min(cap, energy + (nowTime - updateTime) / 1000 / m_staminaSetting.DeltaIntervalSec * m_staminaSetting.DeltaAmount);
        }

        UserManager.GetInstance().CurrentUserPlayer.OnEnergyChanged(energy);
        CheckState();
    }

    public bool IsStaminaEnough(int cost)
    {
        PlayerDetailInfo info = UserManager.GetInstance().GetPlayerInfo();
        // A cost equal to the energy is enough; a shortfall also opens the buy-energy page.
        if (cost > info.Energy)
        {

            PageController.GetInstance().PopUpPage(PageEnum.BUY_ENERGY_PAGE);

            return false;
        }
        return true;
    }

    private void Loop()
    {
        if (m_loopTimer != null)
        {
            m_loopTimer.Enabled = false;
        }

        // Each tick uses a new one-second timer. The handler disables its own timer first because
        // System.Timers.Timer repeats by default.
        m_loopTimer = new Timer(1000);
        var timer = m_loopTimer;
        var dispatcher = UnityThreadHelper.Dispatcher;
        m_loopTimer.Elapsed += new ElapsedEventHandler((o, e) =>
        {
            timer.Enabled = false;
            dispatcher.Dispatch(() =>
            {
                // Comparing the captured timer with the current one drops ticks from a timer that
                // a later Loop call replaced, and ticks that arrive after the state left
                // Increasing.
                if (timer != m_loopTimer || m_state != State.Increasing)
                {
                    return;
                }
                SetTimeToNextUpdate(--m_timeToNextUpdate);
                if (m_state == State.Increasing)
                {
                    // If the tick added energy, CheckState may already have called Loop. This call
                    // replaces that timer again, disabling it first.
                    Loop();
                }
            });
        });

        m_loopTimer.Enabled = true;
    }

    private void SetTimeToNextUpdate(int val)
    {
        m_timeToNextUpdate = val;

        // On reaching zero, the count resets to the interval before the energy is added. If the
        // gain fills the energy, the Full state then overwrites the count with Int32.MaxValue.
        if (m_timeToNextUpdate <= 0)
        {
            m_timeToNextUpdate = m_staminaSetting.DeltaIntervalSec;
            AddCurrentEnergy(m_staminaSetting.DeltaAmount);
        }

        // Broadcasts the reported value, so listeners see Int32.MaxValue once the state is Full.
        EventManager.GetInstance().SendEvent(EventSignal.StaminaTimeChanged, new SimpleObject<int>(TimeToNextUpdate));
    }

    private void AddCurrentEnergy(int add)
    {
        PlayerDetailInfo info = UserManager.GetInstance().GetPlayerInfo();
        info.Energy += add;
        // RealEnergy is kept equal to Energy because CheckState compares RealEnergy with the cap.
        info.RealEnergy = info.Energy;
        CheckState();

    }

    public void CheckState()
    {
        PlayerDetailInfo info = UserManager.GetInstance().GetPlayerInfo();
        if (info.RealEnergy >= info.EnergyCap)
        {
            SetStateInternal(State.Full);
        }
        else
        {
            // OnStateChanged runs even when the state is unchanged, so each call while Increasing
            // restarts the one-second timer.
            SetStateInternal(State.Increasing);
        }

    }

    private void SetStateInternal(State state)
    {
        m_state = state;
        OnStateChanged();
    }

    private void OnStateChanged()
    {
        switch (m_state)
        {
            case State.Increasing:
                {
                    Loop();
                    break;
                }
            case State.Full:
                {
                    SetTimeToNextUpdate(Int32.MaxValue);
                    if (m_loopTimer != null)
                    {
                        m_loopTimer.Enabled = false;
                    }
                    break;
                }
        }
    }

    bool increasingWhenPause;
    long m_pauseTime;
    public void OnAppPause(bool pause)
    {
        if (pause)
        {
            // Only an Increasing countdown is paused; in any other state, resuming does nothing.
            if (m_state == State.Increasing)
            {
                increasingWhenPause = true;
                m_loopTimer.Enabled = false;
                m_pauseTime = Singleton<TimeManager>.GetInstance().GetServerTime();
            }
        }
        else
        {
            if (increasingWhenPause)
            {
                long currentTime = Singleton<TimeManager>.GetInstance().GetServerTime();
                int gap = (int)((currentTime - m_pauseTime) / 1000);
                PlayerDetailInfo info = UserManager.GetInstance().GetPlayerInfo();
                var need = info.EnergyCap - info.RealEnergy;
                int energy = 0;
                // Example: interval 600, 100 s left and a 1,350 s pause: 1250 / 600 + 1 = 3
                // intervals have passed, capped at the energy still needed, and 600 - 1250 % 600 =
                // 550 s remain. A 60 s pause just leaves 40 s.
                if (gap - m_timeToNextUpdate >= 0)
                {
                    energy = (gap - m_timeToNextUpdate) / m_staminaSetting.DeltaIntervalSec + 1;
                    energy = Mathf.Min(energy, (int)need);
                    m_timeToNextUpdate = m_staminaSetting.DeltaIntervalSec - (gap - m_timeToNextUpdate) % m_staminaSetting.DeltaIntervalSec;
                }
                else
                {
                    m_timeToNextUpdate -= gap;
                }

                // Called even when energy is 0, because its CheckState restarts the timer that was
                // disabled at pause.
                AddCurrentEnergy(energy);
                increasingWhenPause = false;
            }
        }
    }
}
