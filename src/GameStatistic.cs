/*
 * Serializable statistic types: an empty base and public subtype, and a per-mode subtype whose
 * counters JsonUtility fills by field name.
 */
using System;

[Serializable]
public class GameStatistic : DataObject
{

}
[Serializable]
public class PublicGameStatistic : GameStatistic
{

}
[Serializable]
public class SubGameStatistic : GameStatistic
{
    public int playGamesCount;
    public int win, lose; //win：真人赢电脑的局数，lose、、、
    public int starMax;
    public int scoreCount;
    public int perfectCount; //完美局'
    public int itemUseCount;
    public int feverCount;//典型舞步x数
}
