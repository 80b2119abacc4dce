/// <summary>
/// Per-player state that GameBase stores by id; GameEnd marks the player finished.
/// </summary>
public abstract class PlayerGameInfoBase : DataObject
{
    public string id;
    public int score;
    public bool removeMark;
    public bool gameEnd;

    public abstract void Update(BaseObject obj);

    public virtual void GameEnd(BaseObject obj)
    {
        gameEnd = true;
    }
}
