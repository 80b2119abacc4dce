/*
 * Tracks the players of a multi-mode room in join order. The first player in that order becomes
 * the room controller, and control passes to the next one when that player is removed. Every
 * player gets the same coach, forceCoach, which Init resets to -1 until SetForceCoach is called.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace TelsaNor{
	public class MultiModeRoom : RoomBase{

		private int forceCoach;

		public MultiModeRoom() {
		}

		public override void Init(int roomID) {
			base.Init(roomID);
			forceCoach = -1;
		}

		List<string> playerIDQueue = new List<string>();
		public int GetForceCoach() {
			return forceCoach;
		}

		public void SetForceCoach(int coachID) {
			forceCoach = coachID;
		}

		public override void SetPlayers(JsonData data) {
			playerIDQueue.Clear();
			for (int i = 0,imax = data.Count; i < imax; i++){
				JsonData player = data[i];
				// The ID is queued before AddPlayer, so the refresh inside AddPlayer already sees
				// it. IDs already in players are still queued but are not added again.
				playerIDQueue.Add(player["id"].ToString());
				AddPlayer(player);
			}
		}

        void OnPlayerIDQueueRefresh() {
            if (playerIDQueue.Count > 0){
                SetControllerID(playerIDQueue[0]);
            }
        }

		public override int GetCoach(string playerID) {
			return forceCoach;
		}

		public override void AddPlayer(JsonData data){
			var playerID = data["id"].ToString();
			if(!players.ContainsKey(playerID)){
				var slot = int.Parse(data["slot"].ToString());
				var info = new MultiModePlayerRoomInfo();
				info.id = playerID;
				info.slot = slot;
				if (data.Keys.Contains("ready")){
					var ready = bool.Parse(data["ready"].ToString());
					info.ready = ready;
				}else{
					info.ready = false;
				}
				base.AddPlayer(info);

				OnPlayerIDQueueRefresh();
			}
		}

		public override void RemovePlayer(string id) {
			base.RemovePlayer(id);

			if(playerIDQueue.Contains(id)){
				playerIDQueue.Remove(id);
				OnPlayerIDQueueRefresh();
			}
		}
	}
} 
