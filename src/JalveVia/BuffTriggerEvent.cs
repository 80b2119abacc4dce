// BuffTriggerEvent: the moments of a touch game at which a buff (booster) may act. The int is an
// entry of a buff's "Triggers" list in the buffs settings, so the values are fixed. GameStart
// passes the ScoringParams, CalcRating a RatingInfo, HpChange an HpInfo (hp about to change) and
// Reborn a RebornInfo (hp ran out).
namespace JalveVia
{
    public enum BuffTriggerEvent
    {
        GameStart = 0,
        CalcRating = 1,
        HpChange = 2,
        Reborn = 3,
    }
}
