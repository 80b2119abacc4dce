/*
 * Coach-selection panel for the room's current song. SendArg rebuilds one PlayerCoachModel per
 * coach of the song and wires each one to send a set-coach message and highlight itself. It then
 * applies the current controller state and reselects the coach the room records for the local
 * player. The start button becomes usable once the song's monitor video is downloaded, checked at
 * Awake or on a MonitorVideoReady event for that song ID. Only the room controller can start the
 * dance: onStartClick sends a start-dance request and reports an unlock-condition failure to the
 * user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChooseCoach : MonoBehaviourPanel
{
	[SerializeField]
	private Button backButton;

	[SerializeField]
	private Button startButton;

	[SerializeField]
	private GameObject playerCoachModel;

	[SerializeField]
	private Text coolDownText;

	[SerializeField]
	private GameObject waitingOwnerPanel;

	[SerializeField]
	private GameObject waitingOwnerText;

	[SerializeField]
	private GameObject waitingVideoText;

	private GameObject coachContainer;

	private List<PlayerCoachModel> modelList;

	private string _selfID;

	private bool _isMaster;

	private bool isStop;

	/// <summary>
	/// Starting count for the countdown. DoCountDown takes its own seconds parameter, which shadows
	/// this field inside the coroutine.
	/// </summary>
	private int seconds = 20;

	private void Awake()
	{
		BasicFunc.AddButtonClickEvent(this.backButton, new BasicFunc.ButtonClickFunc(this.Back), null);
		base.RegisterEvent(EventSignal.RoomOwnerChanged, new EventManager.EventFunc(this.OnRoomControllerChanged));
		base.RegisterEvent(EventSignal.MonitorVideoReady, new EventManager.EventFunc(this.OnMonitorVideoReady));
		this.coachContainer = base.gameObject.transform.Find("CoachContainer").gameObject;
		// InitStartButton reads the room at once, so a room must exist when the panel wakes. The
		// click handler keeps that same room object.
		this.InitStartButton();
		this.modelList = new List<PlayerCoachModel>();
	}

	private void InitStartButton()
	{
		RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
		this.VideoReady(Singleton<MonitorVideoDownloadInfo>.GetInstance().IsDownloaded(room.GetSongID()));
		BasicFunc.AddButtonClickEvent(this.startButton, delegate
		{
			// Touch input is shielded for one second after each press.
			base.ShieldTouch(true, 1f);
			string songID = room.GetSongID();
			SongDataInfo song = Singleton<SongData>.GetInstance().GetSong(songID);
			// This branch runs when the button is pressed while the video is not yet downloaded. A
			// short notice appears and the dance is not started.
			if (!Singleton<MonitorVideoDownloadInfo>.GetInstance().IsDownloaded(songID))
			{
				Debug.LogWarning("can't get there");
				NotifyPanel.SendNotify("\u8bf7\u7b49\u5f85\u663e\u793a\u5c4f\u4e0b\u8f7d\u6b4c\u66f2\u5b8c\u6bd5", 3f, null);
			}
			else
			{
				this.onStartClick();
			}
		}, null);
	}

	private void OnMonitorVideoReady(BaseObject obj)
	{
		string val = (obj as SimpleObject<string>).val;
		RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
		if (room == null)
		{
			Debug.LogWarning("no room");
			return;
		}
		// Events for other songs are ignored; only a match on the room's current song ID enables
		// start.
		if (room.GetSongID() == val)
		{
			this.VideoReady(true);
		}
	}

	private void VideoReady(bool val)
	{
		UICommonButton component = this.startButton.gameObject.GetComponent<UICommonButton>();
		if (component != null)
		{
			// When the video is not ready, the button is disabled and waitingVideoText shows. When
			// it is ready, waitingOwnerText shows instead, so exactly one of the two texts is
			// active.
			component.Disable(!val);
		}
		this.waitingOwnerText.SetActive(val);
		this.waitingVideoText.SetActive(!val);
	}

	private void Start()
	{
	}

	public override void SendArg(BaseObject obj = null)
	{
		base.SendArg(obj);
		this.RefreshView();
	}

	private void RefreshView()
	{
		this.ClearCoachList();
		RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
		string songID = room.GetSongID();
		this._selfID = Singleton<UserManager>.GetInstance().GetPlayerInfo().id;
		SongDataInfo song = Singleton<SongData>.GetInstance().GetSong(songID);
		int coachCount = song.coachCount;
		// Coach indices run from 1 to coachCount, matching the coachIndex - 1 lookup in
		// SetCoachView. A song with 3 coaches gets indices 1, 2 and 3 at list positions 0, 1 and
		// 2.
		for (int i = 1; i <= coachCount; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.playerCoachModel);
			BasicFunc.SetParent(gameObject, this.coachContainer);
			PlayerCoachModel component = gameObject.GetComponent<PlayerCoachModel>();
			component.Init(songID, i, coachCount);
			// The lambda captures this iteration's component, so each button reports its own coach
			// index.
			BasicFunc.AddButtonClickEvent(component.btnSelect, delegate
			{
				this.onSelectCoach(component.songID, component.coachIndex);
			}, null);
			this.modelList.Add(component);
		}
		// Reuses the owner-change handler with the current controller ID, so the master and
		// waiting views are set before any event arrives. _selfID is assigned above and must be
		// set before this comparison.
		this.OnRoomControllerChanged(new SimpleObject<string>(room.GetControllerID()));
		// Sends the room's recorded coach for this player and highlights it. The recorded index
		// has to fall within 1..coachCount for the list lookup in SetCoachView.
		this.onSelectCoach(songID, room.GetCoach(this._selfID));
	}

	private void ClearCoachList()
	{
		for (int i = 0; i < this.modelList.Count; i++)
		{
			UnityEngine.Object.Destroy(this.modelList[i].gameObject);
		}
		this.modelList.Clear();
	}

	private IEnumerator DoCountDown(int seconds)
	{
		for (;;)
		{
			// The countdown runs only while isStop is true. Each pass decrements the count, shows
			// it, and waits about one second of accumulated frame time. Starting from 20, the text
			// shows 19, 18, and so on down to 0. At 0 it calls onStartClick, clears isStop and
			// ends. If isStop is false at a check, it ends without starting.
			if (this.isStop)
			{
				seconds--;
				this.coolDownText.text = seconds.ToString();
				if (seconds <= 0)
				{
					base.StopCoroutine("DoCountDown");
					this.coolDownText.text = seconds.ToString();
					this.onStartClick();
					yield return this.isStop = false;
					break;
				}
				float curTime = 1f;
				while (curTime > 0f)
				{
					curTime -= Time.deltaTime;
					yield return null;
				}
				continue;
			}
			else
			{
				yield break;
			}
		}
		yield break;
	}

	private void Update()
	{
	}

	private void onStartClick()
	{
		if (this._isMaster)
		{
			// The button is disabled while the request is pending and re-enabled in the response
			// callback, whatever the outcome.
			this.startButton.enabled = false;
			RoomBase room = AlleRio.GameManager.GetInstance().GetRoom();
			Singleton<TrackingManager>.GetInstance().SendPlayMusic(room.GetSongID(), 0);
			Singleton<ThreadHelperBase>.GetInstance().RequestResponse(AlleRio.MessageHelper.GetInstance().startDance(), delegate(bool success, JsonData dat, JsonData send)
			{
				this.startButton.enabled = true;
				if (!success)
				{
					string errorType = ThreadHelperBase.GetErrorType(dat);
					string errorMessage = ThreadHelperBase.GetErrorMessage(dat);
					// Only a condition_mismatch whose message contains "is not unlocked" gets a
					// notice naming the song; other failures show nothing. The callback returns
					// true in every case.
					if (errorType == "condition_mismatch" && errorMessage.Contains("is not unlocked") && room != null)
					{
						string songID = room.GetSongID();
						NotifyPanel.SendNotify("解锁歌曲[" + Singleton<SongData>.GetInstance().GetSongName(songID) + "]的玩家已经离开房间，请退回选歌界面重新选择", -1f, null).AddOKButton(null);
					}
				}
				return true;
			}, null);
		}
	}

	private void onSelectCoach(string songID, int coachIndex)
	{
		string msg = AlleRio.MessageHelper.GetInstance().createSetCoachObject(coachIndex);
		ConnectionManager.GetInstance().SendMsg(msg);
		this.SetCoachView(coachIndex);
	}

	private void SetCoachView(int coachIndex)
	{
		for (int i = 0; i < this.modelList.Count; i++)
		{
			this.modelList[i].SetSelectEffect(false);
		}
		// coachIndex is 1-based, so index 1 highlights modelList[0].
		this.modelList[coachIndex - 1].SetSelectEffect(true);
	}

	private void onUpdateRoomMaster(bool isMaster)
	{
		this.startButton.gameObject.SetActive(isMaster);
		this.waitingOwnerPanel.SetActive(!isMaster);
		this._isMaster = isMaster;
	}

	private void OnRoomControllerChanged(BaseObject obj)
	{
		string val = (obj as SimpleObject<string>).val;
		// _isMaster is true only when the controller ID equals the local player ID captured in
		// RefreshView.
		this.onUpdateRoomMaster(val == this._selfID);
	}

	public override void AskBack()
	{
		this.Back();
	}

	protected override void Back()
	{
		AlleRio.RoomBackHelper.BackConfirm();
	}
}
