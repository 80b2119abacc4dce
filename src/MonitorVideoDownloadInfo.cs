/*
 * Records song IDs whose monitor video has finished downloading and raises MonitorVideoReady for
 * each report. The set is cleared when a room closes or a song is selected. IsDownloaded therefore
 * reflects only downloads since the last of those events.
 */
using System;
using System.Collections.Generic;

public class MonitorVideoDownloadInfo : Singleton<MonitorVideoDownloadInfo>
{
	private HashSet<string> songSet = new HashSet<string>();

	protected MonitorVideoDownloadInfo()
	{
		EventManager.RegisterEvent(this, EventSignal.RoomClosed, new EventManager.EventFunc(this.OnRoomClosed));
		EventManager.RegisterEvent(this, EventSignal.SongSelected, new EventManager.EventFunc(this.OnSongSelected));
	}

	public void DownloadOK(string songID)
	{
		// A repeated ID is kept once, but the ready event is still raised again.
		this.songSet.Add(songID);
		Singleton<EventManager>.GetInstance().SendEvent(EventSignal.MonitorVideoReady, new SimpleObject<string>(songID), false);
	}

	public bool IsDownloaded(string songID)
	{
		return this.songSet.Contains(songID);
	}

	private void OnRoomClosed(BaseObject obj)
	{
		this.Clear();
	}

	private void OnSongSelected(BaseObject obj)
	{
		this.Clear();
	}

	private void Clear()
	{
		this.songSet.Clear();
	}
}
