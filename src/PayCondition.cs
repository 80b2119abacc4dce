// PayCondition: how a song is unlocked: free, paid with currency, or by VIP (from the song
// settings' "condition" text).
public enum PayCondition
{
    FREE = 0,
    PAY = 1,
    VIP = 2,
}
