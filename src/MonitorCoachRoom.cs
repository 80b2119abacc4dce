/*
 * Runs the coach selection screen for a party room: one MonitorCoachModel per coach of the room's
 * song, a song bar that fetches the song video, and a start button. Room events on coaches and
 * players refresh every coach's player count. Video state is rechecked on the frame after the
 * panel is enabled or the song bar reports a finished download. At that point the video is
 * preloaded, other devices are told it is present, and the start button is enabled. Starting sends
 * a start request and reports the case where the player who unlocked the song has left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

	public class MonitorCoachRoom : MonoBehaviourPanel
	{
		[SerializeField]
		UnityEngine.UI.Button start;
		[SerializeField]
		UnityEngine.UI.Button backButton;
		[SerializeField]
		UnityEngine.UI.Text coolDownTxt;

		[SerializeField]
		GameObject monitorModeTopBar;
		[SerializeField]
		GameObject monitorCoachModel;
		[SerializeField]
		GameObject monitorSongBar;
		[SerializeField]
		BinkWrapper binkWrapper;

		GameObject coachContainer;

		SolnoNor.MonitorModeTopBar monitorTopBarInfo;

		MonitorSongInfo monitorSongInfo;

		List<MonitorCoachModel> cModelList;

		bool isStop;
		int seconds = 20;
		TelsaNor.PartyModeRoom room;

		bool videoPreload;
		bool videoInfoDirty = true;
		void Awake()
		{
			RegisterEvent(EventSignal.CoachChanged, OnCoachChanged);
			RegisterEvent(EventSignal.PlayerJoined, OnPlayerJoined);
			RegisterEvent(EventSignal.PlayerLeft, OnPlayerLeft);
			RegisterEvent(EventSignal.PlayerLeft, OnPlayerLeft);
			RegisterEvent(EventSignal.RoomOwnerChanged, OnRoomControllerChanged);
			coachContainer = gameObject.transform.Find("CoachContainer").gameObject;

			monitorSongInfo = monitorSongBar.GetComponent<MonitorSongInfo>();
			// The song bar calls back here once the video is on disk, which marks the video info
			// dirty for the next Update.
			monitorSongInfo.downloadedCallback = OnVideoDownloaded;

			monitorTopBarInfo = monitorModeTopBar.GetComponent<SolnoNor.MonitorModeTopBar>();

			BasicFunc.AddButtonClickEvent(backButton, Back);

			ShowStartButton(false);

			BasicFunc.AddButtonClickEvent(start, () =>
				{
					if (monitorSongInfo.IsVideoDownloaded())
					{
						onStartClick();		
					}
					else
					{
						// The notice reads, in English, "Please download the song video first".
						NotifyPanel.SendNotify("请先下载歌曲视频").AddButton("OK");
					}
				}
			);

			cModelList = new List<MonitorCoachModel>();
		}

		private void ShowStartButton(bool val)
		{
			UICommonButton cbt = start.gameObject.GetComponent<UICommonButton>();

			if (cbt != null)
			{
				cbt.Disable(!val);
			}
		}

		void Start()
		{
			room = SolnoNor.GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
			int roomID = room.GetRoomID();
			string songID = room.GetSongID();
			int playerCount = room.GetPlayerCount();

			SongDataInfo info = Singleton<SongData>.GetInstance().GetSong(songID);

			// Coach models are built before counts are filled in, since SetCoachCount only walks
			// cModelList.
			SetCoachInfo(songID, info.coachCount);
			SetCoachCount();
			SetSongInfo(info.songID);
		}

		void TryPreLoadVideo(string songID)
		{
			// Loads the video into binkWrapper at most once until Update clears videoPreload, then
			// hands the object to the preload manager.
			if (videoPreload)
				return;

			binkWrapper.load(Singleton<VideoDownloadHelper>.GetInstance().GetVideoAbsolutePlayPath(songID, GameType.DANCE), false);
			Singleton<VideoPreloadManager>.GetInstance().StoreVideo(binkWrapper.gameObject);
			videoPreload = true;
		}

		private void OnEnable()
		{
			videoInfoDirty = true;
		}

		void Update()
		{
			// Clearing videoPreload first lets a newly enabled panel or a fresh download load the
			// video again.
			if (videoInfoDirty)
			{
				videoPreload = false;
				LetRoomOwnerKnowIfVideoDownloaded();
				videoInfoDirty = false;
			}
		}

		private void OnRoomControllerChanged(BaseObject obj)
		{
			LetRoomOwnerKnowIfVideoDownloaded();
		}

		private void OnVideoDownloaded(string songID)
		{
			videoInfoDirty = true;
		}

		private void LetRoomOwnerKnowIfVideoDownloaded()
		{
			room = SolnoNor.GameManager.GetInstance().GetRoom() as TelsaNor.PartyModeRoom;
			if (room == null)
				return;
			string songID = room.GetSongID();
			if (Singleton<VideoDownloadHelper>.GetInstance().DoesSongExist(songID, GameType.DANCE))
			{
				TryPreLoadVideo(songID);
				ConnectionManager.GetInstance().SendMsg(SolnoNor.MessageHelper.GetInstance().notifyOtherDevices("videoDownload", songID));
				ShowStartButton(true);
			}
			else
			{
				ShowStartButton(false);
			}
		}

		/// <summary>
		/// Counts down once per second of frame time while isStop is true. Starting at 3, it shows
		/// 2, 1 and 0; on reaching 0 it starts the dance and clears isStop so the loop ends.
		/// </summary>
		System.Collections.IEnumerator DoCountDown(int seconds)
		{
			while (isStop)
			{
				--seconds;
				coolDownTxt.text = seconds.ToString();
				if (seconds <= 0)
				{
					this.StopCoroutine("DoCountDown");
					coolDownTxt.text = seconds.ToString();
					onStartClick();
					yield return isStop = false;
					break;
				}

				float t = 1.0f;
				// Waits one second by subtracting each frame's deltaTime until the budget is
				// spent.
				while (t > 0)
				{
					t -= Time.deltaTime;
					yield return null;
				}
			}
		}
			
		private void onStartClick()
		{
			// Disabling the button component blocks repeat clicks until the server replies. The
			// callback enables it again whether the request worked or not.
			start.enabled = false;

			Singleton<ThreadHelperBase>.GetInstance().RequestResponse(
				SolnoNor.MessageHelper.GetInstance().startDance(),
				(success, dat, send) =>
				{
					start.enabled = true;
					if (!success)
					{
						string type = ThreadHelperBase.GetErrorType(dat);
						string message = ThreadHelperBase.GetErrorMessage(dat);
						// Only this error gets a notice. It says the player who unlocked the song
						// has left the room and asks the user to go back to song selection and
						// choose again.
						if (type == "condition_mismatch" && message.Contains("is not unlocked"))
						{
							RoomBase rb = SolnoNor.GameManager.GetInstance().GetRoom();
							if (rb != null)
							{
								string songID = rb.GetSongID();

								NotifyPanel.SendNotify(
									"解锁歌曲[" + Singleton<SongData>.GetInstance().GetSongName(songID) + "]的玩家已经离开房间，请退回选歌界面重新选择").
									AddOKButton();
							}
						}
					}

					return true;
				},
				null);
		}

		private void SetSongInfo(string songID)
		{
			SongDataInfo info = Singleton<SongData>.GetInstance().GetSong(songID);
			monitorSongInfo.setSongID(songID);
			monitorSongInfo.SetTips("请选择一个舞者");

			// The "Please choose a dancer" tip shows only when the song has more than one coach.
			monitorSongInfo.ShowTips(info.coachCount > 1);
		}

		private void SetCoachInfo(string songID, int coachNum)
		{
			// Coach indices run from 1 to coachNum inclusive, not from 0.
			for (int i=1; i<=coachNum; ++i)
			{
				GameObject go = (GameObject)Instantiate(monitorCoachModel);
				BasicFunc.SetParent(go, coachContainer);

				MonitorCoachModel mc = go.GetComponent<MonitorCoachModel>();
				mc.SetCoachImage(songID, i);
				cModelList.Add(mc);
			}
		}

		void SetCoachCount()
		{
			for(int i = 0; i < cModelList.Count; ++i)
			{
				cModelList [i].UpdateCoachCount ();
			}
		}

		private void OnCoachChanged(BaseObject obj)
		{
			SetCoachCount();
		}

		private void OnPlayerJoined(BaseObject obj)
		{
			SetCoachCount();
		}

		private void OnPlayerLeft(BaseObject obj)
		{
			SetCoachCount();
		}

        protected override void Back()
        {
            SolnoNor.RoomBackHelper.BackConfirm();
        }
    }
