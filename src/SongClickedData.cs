/// <summary>
/// Carries the song ID, catalog and click kind from a song entry click to listeners, defaulting to
/// a mouse click.
/// </summary>
public class SongClickedData: BaseObject{
	public string songID;
	public string catalog;
	public ClickType clickType;
	public enum ClickType : int{
		MOUSE_CLICK,
		FAKE_CLICK
	};
	public SongClickedData(){
		
	}
	public SongClickedData(string songID,string catalog,ClickType clickType = ClickType.MOUSE_CLICK){
		this.songID = songID;
		this.catalog = catalog;
		this.clickType = clickType;
	}
}
