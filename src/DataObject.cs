/// <summary>
/// Empty BaseObject subclass that is the common base of the data-carrying classes.
/// </summary>
public class DataObject : BaseObject
{
	public DataObject ()
	{
	}
}
