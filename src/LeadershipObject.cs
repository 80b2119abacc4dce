/*
 * Gives data objects a dirty flag with a change counter, and an owner link. setDirty raises the
 * flag and bumps the counter; checkDirty runs onDirty once per raised flag, and isDirtyByID
 * compares a counter the reader saved earlier. isOwnedBy walks up the owner chain.
 * CurrencyChangedInfo carries a currency type with current and changed values.
 */
using LitJson;

public class OwnershipObject : BaseObject
{
    private bool m_isDirty = false;
    private long m_dirtyID = 0;

    protected OwnershipObject ownership;
    protected int data_id = -1;

    public int DataID { get { return data_id; } }

    public virtual void UpdateByJson(JsonData jsonData)
    {

    }

    public void setDirty()
    {
        m_isDirty = true;
        ++m_dirtyID;
    }

    public void clearDirty()
    {
        m_isDirty = false;
    }

    public bool isDirty()
    {
        return m_isDirty;
    }

    /// <summary>
    /// True when setDirty has run since the caller read DirtyID, even if the flag was cleared
    /// since.
    /// </summary>
    public bool isDirtyByID(long dirtyID)
    {
        return dirtyID != m_dirtyID;
    }

    public long DirtyID()
    {
        return m_dirtyID;
    }

    public virtual void onDirty() {
        m_isDirty=false;
    }

    public void checkDirty()
    {
        if(m_isDirty)
        {
            onDirty();
            m_isDirty = false;
        }
    }

    protected void setOwned(OwnershipObject ownedObject)
    {
        ownedObject.ownership = this;
    }
    protected void clearOwned(OwnershipObject ownedObject)
    {
        ownedObject.ownership = null;
    }

    public OwnershipObject Owner{get{return ownership;}}

    public bool isOwned()
    {
        return ownership != null;
    }

    public bool isOwnedBy(OwnershipObject obj)
    {
        OwnershipObject p = this.ownership;
        while(p != null)
        {
            // Casting to object compares references, so an overloaded == cannot change the result.
            if ((object)p == (object)obj) return true;

            p = p.ownership;
        }

        return false;
    }
}
public class CurrencyChangedInfo : BaseObject
{
    public CurrencyType type;
    public long curVal;
    public long changedVal;

    public CurrencyChangedInfo()
    {
    }

    public CurrencyChangedInfo(CurrencyType type, long curVal, long changedVal)
    {
        this.type = type;
        this.curVal = curVal;
        this.changedVal = changedVal;
    }
}
