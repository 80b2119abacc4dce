/// <summary>
/// Numbers each instance from a shared static counter that starts at zero; subclasses read the
/// number through GetDataID.
/// </summary>
public class LocalDataObject : DataObject
{
	private static long objectCreateIDCreator = 0;
	private long objectCreateID;
	
	public LocalDataObject ()
	{
		this.objectCreateID = objectCreateIDCreator++;
	}
	
	protected long GetDataID()
	{
		return this.objectCreateID;
	}
}
