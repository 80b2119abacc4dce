/*
 * Holds the current link to a mobile device: the monitor and relink IDs, a link ID with its expiry
 * time ttl, and a connected flag. Setting the link info marks the ID usable and sends
 * GetNewLinkID, and Dislink clears both flags and sends Dislink.
 */
namespace SolnoNor {
public class LinkManager : Singleton<LinkManager> {
    public string monitorID;
    public string relinkID;
    public int linkID;
    public long ttl;

    private bool linkState;
    private bool linkIDAvaliable;

    private LinkManager() {
        linkIDAvaliable = false;
    }

    public void Init(string monitorID, string relinkID, int linkID, long ttl) {
        this.monitorID = monitorID;
        this.relinkID = relinkID;
        SetLinkInfo(linkID, ttl);
    }

    public void Dislink() {
        SetLinkState(false);
        linkIDAvaliable = false;
        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.Dislink);
    }

    public void SetLinkInfo(int linkID, long ttl) {
        this.linkID = linkID;
        this.ttl = ttl;
        linkIDAvaliable = true;

        Singleton<EventManager>.GetInstance().SendEvent(EventSignal.GetNewLinkID);
    }

    public bool IsLinkIDAvaliable() {
        // The comparison is inclusive, so a link ID still counts as available at exactly the ttl
        // time.
        return linkIDAvaliable && (Singleton<TimeManager>.GetInstance().GetCurrentTime() <= ttl);
    }

    public void SetLinkIDUnavaliable() {
        linkIDAvaliable = false;
    }

    public void SetLinkState(bool val) {
        linkState = val;
    }

    public bool IsLink() {
        return linkState;
    }
}
}
