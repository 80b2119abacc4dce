/*
 * Thin wrapper forwarding login, page display and friend-list requests to EPlay, logging the
 * friend-list JSON reply.
 */
using UnityEngine;
using LitJson;

public class EplayManager : MonoBaseManager {

	public EplayManager()
	{
		
	}
	
	public void Login(string id)
	{
		EPlay.Login(id);
	}
	public void ShowPage(int page = 1)
	{
		EPlay.Show(page);
	}
	
	public void GetFriendList()
	{
		EPlay.GetFriendList(this,OnGetFriendList);
	}
	
	private void OnGetFriendList(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		
		Debug.Log("OnGetFriendList:   " + json);
	
	}
}
