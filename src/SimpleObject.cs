/// <summary>
/// Generic event payloads wrapping one value, a pair of values, or a current value together with
/// its change.
/// </summary>
public class SimpleObject<T> : DataObject
{
    public T val;

    public SimpleObject(T val)
    {
        this.val = val;
    }
}

/// <summary>
/// RoomBase sends one of these with PlayerReady to carry the player id and the ready flag.
/// </summary>
public class SimpleObject<T, V> : DataObject
{
    public T val0;
    public V val1;

    public SimpleObject(T val0, V val1)
    {
        this.val0 = val0;

        this.val1 = val1;
    }
}

public class DataChangedObject<T> : DataObject
{
    public T curVal;

    public T changedVal;

    public DataChangedObject(T curVal, T changedVal)
    {
        this.curVal = curVal;

        this.changedVal = changedVal;
    }
}
