// IIndex: an entry that knows its 0-based slot index.
public interface IIndex
{
    int GetIndex();
}
