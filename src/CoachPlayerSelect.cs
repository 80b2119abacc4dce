/*
 * Shows one player's avatar and name, then tints the background by the room's colour index for
 * that player. The index wraps over six preset colours, so index 7 picks the second one. The
 * colour step needs Awake to have filled bgColors, and it is skipped when there is no current game
 * manager or room.
 */
using UnityEngine.UI;
using UnityEngine;

	public class CoachPlayerSelect : MonoBehaviour
	{
		[SerializeField]
		Image avatarImage;
		[SerializeField]
		Text avatarName;

		[SerializeField]
		Image bgImage;
		Color[] bgColors;
		void Awake()
		{
			bgColors = new Color[]
			{
				new Color(0.64f, 1.0f, 0.23f),
				new Color(0.64f, 0.02f, 0.82f),
				new Color(0.99f, 0.75f, 0f),
				new Color(0.85f, 0.09f, 0.2f),
				new Color(0.09f, 0.94f, 0.95f),
				new Color(0.64f, 0.02f, 0.82f)
			};
		}

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}

		public void SetPlayerInfo(PlayerInfoBase info)
		{
			BasicFunc.LoadImage(avatarImage, JalveVia.AvatarHelper.GetAvatarHeadIcon(info));
			avatarName.text = info.playerName;
			GameManagerBase gameManager = GameManagerBase.GetCurrentManager();

			if (gameManager == null)
				return;

			RoomBase room = gameManager.GetRoom();

			if (room == null)
				return;

			int index = room.GetColorIndex(info.id);

			bgImage.color = bgColors[index % bgColors.Length];
		}
	}
