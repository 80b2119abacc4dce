/// <summary>
/// Empty common base type from which the document's object classes derive.
/// </summary>
public class BaseObject
{
	public BaseObject ()
	{
	}
}
