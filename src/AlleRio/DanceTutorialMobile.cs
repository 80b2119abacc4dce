/*
 * Shows a two-step dance tutorial and lets the room's controller advance it or end it. Steps
 * arrive through SendArg as a SimpleObject<int>, and GoToStep shows the matching panel. Only the
 * controller sees the continue button, and it is re-checked on Start and on every RoomOwnerChanged
 * event. Clicking on step 0 moves to step 1 and sends that step over the connection. Clicking on
 * any other step sends a select-song message for the room's current song.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlleRio
{
	public class DanceTutorialMobile : MonoBehaviourPanel
    {
        [SerializeField]
        private GameObject tutorialPanel0;
        [SerializeField]
        private GameObject tutorialPanel1;
        [SerializeField]
        private Button continueButton;

        private DelayClickableButton delayClick;

        /// <summary>
        /// -1 means no step has been shown yet, so the first SendArg, even one carrying step 0,
        /// gets past GoToStep's equal-step check.
        /// </summary>
        private int curStep = -1;

		protected override void Awake()
        {
			base.Awake();
            delayClick = continueButton.gameObject.GetComponent<DelayClickableButton>();
			// The event keeps continue-button visibility in step with the room's controller after
			// Start has run once.
			RegisterEvent(EventSignal.RoomOwnerChanged, OnRoomControllerChanged);
            BasicFunc.AddButtonClickEvent(continueButton, OnContinueButtonClick);
        }

        // Use this for initialization
		void Start()
    	{
            CheckRoomController();
    	}

		// Update is called once per frame
		void Update()
    	{
    	}

        private void OnContinueButtonClick()
        {
            // Before any SendArg, curStep is -1, so a click then takes the else branch and ends
            // the tutorial.
            if (curStep == 0)
            {
                GoToStep(1, true, false);
            }
            else
            {
                TutorialOver();
            }
        }

        private void GoToStep(int step, bool sendNotify = false, bool noAnimation = false)
        {
            // Repeating the current step does nothing, so panels are not toggled again and no
            // duplicate step message is sent.
            if (step == curStep) return;
            curStep = step;

            // Only steps 0 and 1 have panels; any other value hides both.
            tutorialPanel0.SetActive(step == 0);
            tutorialPanel1.SetActive(step == 1);

            if (sendNotify)
            {
                SendTutorialStep(step);
            }
        }

        private void SendTutorialStep(int step)
        {
            ConnectionManager.GetInstance().SendMsg(MessageHelper.GetInstance().createDanceTutorialTellMonitorObject(step));
        }

        private void TutorialOver()
        {
            RoomBase room = GameManager.GetInstance().GetRoom();

            if (room == null) { Debug.LogWarning("no room"); return; }

            // Ending the tutorial only sends a select-song message for the room's song ID; the
            // panels are not changed here.
            ConnectionManager.GetInstance().SendMsg(MessageHelper.GetInstance().createSelectSongObject(room.GetSongID()));
        }

        private void OnRoomControllerChanged(BaseObject obj)
        {
            CheckRoomController();
        }

        private void CheckRoomController()
        {
            RoomBase room = GameManager.GetInstance().GetRoom();
            if (room == null)
                return;
            // The local user is the controller when the room's controller ID equals the user ID
            // held by UserManager.
            bool isController = room.GetControllerID() == Singleton<UserManager>.GetInstance().GetID();
            continueButton.gameObject.SetActive(isController);
        }

        public override void SendArg(BaseObject obj)
        {
            SimpleObject<int> intObj = obj as SimpleObject<int>;
            int step = 0;
            if (intObj == null)
            {
                step = 0;
            }
            else
            {
                step = intObj.val;
            }

            // Steps that arrive from outside are never sent back (sendNotify is false). Only
            // button clicks notify. A null or non-int argument falls back to step 0.
            GoToStep(step, false, curStep == -1);
        }
    }
}
