/*
 * Extends the base player record with energy and currency balances, raising EventManager events
 * when energy or a currency changes. Currencies live in a dictionary keyed by CurrencyType, and
 * the Diamand and JDCoin properties read and write it through GetCurrency and SetCurrency.
 * MaxPlayPoint just reports the energy cap.
 */
using System.Collections.Generic;

public class PlayerDetailInfo : PlayerInfoBase
{

    /// <summary>
    /// Holds only the currencies that have been set; any absent type reads as 0.
    /// </summary>
    private Dictionary<CurrencyType, long> currencyInfo = new Dictionary<CurrencyType, long>();

    protected long m_energy = 0;
    public long Energy
    {
        get
        {
            return m_energy;
        }
        set
        {
            m_energy = value;
            // Fires on every assignment, even when the new value equals the old one.
            Singleton<EventManager>.GetInstance().SendEvent(EventSignal.EnergyChanged);
        }
    }

    protected long m_RealEnergy = 0;
    public long RealEnergy
    {
        get
        {
            return m_RealEnergy;
        }
        set
        {
            // Unlike Energy, assigning this raises no event.
            m_RealEnergy = value;
        }
    }

    private long m_energyCap = 600;
    public long EnergyCap
    {
        get
        {
            return m_energyCap;
        }
        set
        {
            m_energyCap = value;
        }
    }

    public long Diamand
    {
        get
        {
            return this.GetCurrency(CurrencyType.Diamond);
        }
        set
        {
            this.SetCurrency(CurrencyType.Diamond, value);
        }
    }

    public long JDCoin
    {
        get
        {
            return this.GetCurrency(CurrencyType.Coin);
        }
        set
        {
            this.SetCurrency(CurrencyType.Coin, value);
        }
    }

    public long MaxPlayPoint
    {
        get
        {
            return GetMaxPlayPoint();
        }
    }

    public void SetCurrency(CurrencyType type, long val)
    {
        // Despite its name, diff holds the old balance, and the event's third argument is the
        // change; going from 100 to 150 reports 50.
        long diff = GetCurrency(type);

        currencyInfo[type] = val;

        Singleton<EventManager>.GetInstance().SendEvent(
            EventSignal.CurrencyChanged,
            new CurrencyChangedInfo(type, val, val - diff)
        );
    }

    public long GetCurrency(CurrencyType type)
    {
        if(this.currencyInfo.ContainsKey(type))
        {
            return this.currencyInfo[type];
        }
        return 0;
    }

    public long GetMaxPlayPoint()
    {
        return m_energyCap;
    }
}
