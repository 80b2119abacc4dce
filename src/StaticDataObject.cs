/// <summary>
/// Exposes a read-only DataID backed by a field that only subclasses can set.
/// </summary>
public class StaticDataObject : BaseObject
{
	protected int data_id;
	public StaticDataObject ()
	{
	}
	
	public int DataID{
		get{
			return data_id;
		}
	}
}
