// UnlockMethodType and UnlockToType: how an avatar thing is unlocked and what it unlocks
// (UnlockData). The code names no member of either.
public enum UnlockMethodType
{
}

public enum UnlockToType
{
}
