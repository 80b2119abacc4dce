/*
 * Stores a relink ID and a player ID given to Init, and raises a Dislink event with no payload.
 */
namespace AlleRio
{
	public class LinkManager : Singleton<LinkManager>
	{
		public string relinkID;
		public string playerID;

		public void Init(string relinkID, string playerID)
		{
			this.relinkID = relinkID;
			this.playerID = playerID;
		}

		public void Dislink()
		{
			Singleton<EventManager>.GetInstance().SendEvent(EventSignal.Dislink, null, false);
		}
	}
}
