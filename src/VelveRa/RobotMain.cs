/**
 * the main class for creating robot test.
 * */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;
using JalveVia;

namespace VelveRa {

	public class RobotMain : MonoBehaviour {
		/// <summary>
		/// Initial state of both Unity's logger and the log toggle.
		/// </summary>
		const bool DEFAULT_LOG = false;

		/// <summary>
		/// Seconds between score messages for each dancing robot; CheckDancing enforces this
		/// interval.
		/// </summary>
		const float SEND_SCORE_INTERVAL = 1f;
		/// <summary>
		/// A robot's dance ends once its move count reaches this value.
		/// </summary>
		const int MAX_MOVE = 100;

		[SerializeField]
		private GameObject shieldObj;

		/// <summary>
		/// A callback with its int argument, queued from other threads and run on the main thread
		/// by Update.
		/// </summary>
		private class DelayFunc{
			public BasicDelegateV<int> func;
			public int arg;
			public DelayFunc(){}
			public DelayFunc(BasicDelegateV<int> func,int arg){
				this.func = func;
				this.arg = arg;
			}
		}

		private class DelayRequestInfo{
			public int index;
			public string msg;
			public DelayRequestInfo(){}
			public DelayRequestInfo(int index,string msg){
				this.index = index;
				this.msg = msg;
			}
		}

		/// <summary>
		/// Set by CreateConnections. Update and StepEnterRoom loop over 0 to robotCount-1, and the
		/// per-index lookups skip robots that were already removed.
		/// </summary>
		private int robotCount = 2;

		/// <summary>
		/// The UI flows through CHOOSE_SERVER, CREATE and ENTER_ROOM, then alternates between
		/// LEAVE_ROOM and ENTER_ROOM; NULL means no step is running.
		/// </summary>
		private enum StepType{
			NULL,
			CHOOSE_SERVER,
			CREATE,
			ENTER_ROOM,
			LEAVE_ROOM
		}

		[SerializeField]
		private RobotConnectionUpdater connectionUpdater;
		[SerializeField]
		private Button resetButton;
		[SerializeField]
		private Text waitingText;
		[SerializeField]
		private Text connectionInfoText;

		[SerializeField]
		private Toggle logSwitchButton;

		[SerializeField]
		private GameObject chooseServerPage;
		[SerializeField]
		private GameObject createPage;
		[SerializeField]
		private GameObject enterRoomPage;
		[SerializeField]
		private GameObject leaveRoomPage;

		/// <summary>
		/// Login IDs are cached per robot index, so repeated calls give the same ID until Reset
		/// clears them.
		/// </summary>
		private Dictionary<int,string> ids = new Dictionary<int, string>();
		/// <summary>
		/// Keyed by robot index; failed robots are removed, so the keys can have gaps.
		/// </summary>
		private Dictionary<int,RobotConnection> connections = new Dictionary<int, RobotConnection>();
		/// <summary>
		/// Locked on both enqueue and drain, since enqueues can come from other threads.
		/// </summary>
		private Queue<DelayFunc> delayFuncQueue = new Queue<DelayFunc>();

		/// <summary>
		/// curUIStep is the page on screen and curStep is the step in progress; StartStep only
		/// starts the step that matches the page.
		/// </summary>
		private StepType curUIStep = StepType.CHOOSE_SERVER;
		private StepType curStep = StepType.NULL;

		private string serverHost = "10.192.1.135";
		/// <summary>
		/// Number of robots that have finished curStep; CheckStep compares it with
		/// connections.Count.
		/// </summary>
		private int stepCount = 0;

		/// <summary>
		/// Sets up the log toggle and the reset button, registers the notify handlers, then shows
		/// the server page with a zero robot count.
		/// </summary>
		void Awake(){
			InitLog();

			ShieldTouch(false);
			resetButton.onClick.AddListener(() => { 
				Reset();
			});

			RegisterAllNotify();

			ChangeStepUI(StepType.CHOOSE_SERVER);
			OnConnectionCountChanged();

		}

		void Start () {
		
		}
	
		/// <summary>
		/// Every SEND_SCORE_INTERVAL seconds, each dancing robot's move count is raised before
		/// sending, so the first score carries move 1. Then at most three queued callbacks run per
		/// frame, so seven queued items take three frames (3, 3, 1).
		/// </summary>
		void Update () {
			if(CheckDancing(Time.deltaTime)){
				for(int index = 0;index < robotCount;index++){
					if(dancingPlayers.ContainsKey(index)){
						dancingPlayers[index]++;
						PlayerSendScore(index,dancingPlayers[index]);
					}
				}	
			}
			int i = 0;
			lock(delayFuncQueue){
				for(;delayFuncQueue.Count > 0 && i < 3;i++){
					DelayFunc df = delayFuncQueue.Dequeue();
					df.func (df.arg);
				}
			}
		}
		/// <summary>
		/// init logger.
		/// </summary>
		private void InitLog(){
			Debug.logger.logEnabled = DEFAULT_LOG;
			logSwitchButton.isOn = DEFAULT_LOG;
			logSwitchButton.onValueChanged.AddListener((bool val) => {
				Debug.logger.logEnabled = val;
			});
		}

		/// <summary>
		/// get connection manager with index
		/// </summary>
		/// <returns>The connectiong manager.</returns>
		/// <param name="index">Index.</param>
		private RobotConnection GetConnectiongManager(int index){
			// Returns null for an index that has been removed, which DelayRequest relies on.
			if(connections.ContainsKey(index))
				return connections[index];
			return null;
		}

		/// <summary>
		/// reset robot test.
		/// </summary>
		private void Reset(){
			// Clearing ids means the next create step generates fresh login IDs.
			ids.Clear();
			ChangeStepUI(StepType.CHOOSE_SERVER);
			RemoveAllConnections();
			ShieldTouch(false);
		}

		/// <summary>
		/// call this function when some connection manager created or destroyed.
		/// </summary>
		private void OnConnectionCountChanged(){
			connectionInfoText.text = "Robot : " + connections.Count;
		}

		private void AddDelayFunc(BasicDelegateV<int> func,int arg){
			lock(delayFuncQueue){
				delayFuncQueue.Enqueue(new DelayFunc(func,arg));
			}
		}

		/// <summary>
		/// when we create a robot, we have to manage their login id and name...we will get login id from this function.
		/// </summary>
		/// <returns>The login I.</returns>
		/// <param name="index">Index.</param>
		private string GetLoginID(int index){
			// Creates the ID on first use for an index.
			if(!ids.ContainsKey(index))
				ids.Add(index,CreateID(index));
			return ids[index];
		}

		private string GetName(int index){
			return GetLoginID(index) + "N";
		}

		/// <summary>
		/// The index is incremented first, so robot 0 hashes 1. The device ID, a fixed string and
		/// the client time go into the hash, and RoBoT is appended to the result.
		/// </summary>
		private string CreateID(int index){
			index++;
			string id = BasicFunc.EncodeHMacMD5 (SystemInfo.deviceUniqueIdentifier + index.ToString() + "SALT_PLACEHOLDER" + Singleton<TimeManager>.GetInstance().GetClientTime());
			return id.Substring (0) + "RoBoT";;
		}

		private void CreateConnections(int count){
			robotCount = count;
			for(int i = 0;i < robotCount;i++){
				// A per-iteration copy, so each notify handler reports its own robot rather than
				// the final value of the loop variable.
				int curI = i;
				RobotConnection rc = AddRobot();
				rc.notifyDelegate += (JsonData data, JsonData send) => {
					OnNotify(data,send,curI);
				};
				connections.Add(i,rc);
			}
			OnConnectionCountChanged();
		}

		private RobotConnection AddRobot(){
			RobotConnection rc = Singleton<RobotConnectionManager>.GetInstance ().AddRobot ();
			return rc;
		}

		private void RemoveRobot(RobotConnection rc){
			Singleton<RobotConnectionManager>.GetInstance ().RemoveRobot (rc);
		}

		/// <summary>
		/// The removed robot stops counting toward the step total. With 5 robots and 3 finished,
		/// one failure leaves 3/4, and the next success ends the step.
		/// </summary>
		private void RemoveConnection(int index){
			if (connections.ContainsKey(index)) {
				RemoveRobot (connections [index]);
				connections.Remove(index);
			}
			CheckStep();
			OnConnectionCountChanged();
		}

		/// <summary>
		/// Unlike RemoveConnection, this does not call CheckStep.
		/// </summary>
		private void RemoveAllConnections(){
			Dictionary<int,RobotConnection>.Enumerator enumerator = connections.GetEnumerator();
			while (enumerator.MoveNext()) {
				RemoveRobot (enumerator.Current.Value);
			}
			connections.Clear();
			OnConnectionCountChanged();
		}

		/// <summary>
		/// The connection is looked up when the queued call runs, so a robot removed in between
		/// sends nothing.
		/// </summary>
		private void DelayRequest(int index,string msg){
			AddDelayFunc((int arg)=>{
				RobotConnection rc = GetConnectiongManager(index);
				if(rc != null)
					rc.SendMsg(msg);
			},index);
		}

		/// <summary>
		/// Rejects a step that does not match the page shown. With no connections, CheckStep ends
		/// the step at once because 0 &gt;= 0.
		/// </summary>
		private void StartStep(StepType stepType){
			if (stepType != curUIStep) {
				Debug.LogWarning ("StartStep error. cur ui step : " + curUIStep + " add step : " + stepType);
				return; 
			}
			curStep = stepType;
			stepCount = 0;

			ShieldTouch (true);
			CheckStep ();
		}

		/// <summary>
		/// Counts from a step that is no longer running, such as late replies, are ignored.
		/// </summary>
		private void AddStepCount(StepType stepType){
			if (stepType != curStep) {
				Debug.LogWarning ("AddStepCount error. cur step : " + curUIStep + " add step : " + stepType);
				return;
			}
			stepCount++;
			CheckStep ();
		}

		/// <summary>
		/// The step ends once the finished robots reach the current connection count.
		/// </summary>
		private void CheckStep(){
			if (curStep == StepType.NULL)
				return;
			RefreshStepUI ();
			if (stepCount >= connections.Count) {
				OnStepEnd();
			}
		}

		/// <summary>
		/// Unshields and moves to the next page: CREATE leads to ENTER_ROOM, and then ENTER_ROOM
		/// and LEAVE_ROOM alternate. Any other step gives NULL, which hides every page.
		/// </summary>
		private void OnStepEnd(){
			ShieldTouch (false);
			StepType step = StepType.NULL;
			switch (curStep) {
			case StepType.CREATE:
				step = StepType.ENTER_ROOM;
				break;
			case StepType.ENTER_ROOM:
				step = StepType.LEAVE_ROOM;
				break;
			case StepType.LEAVE_ROOM:
				step = StepType.ENTER_ROOM;
				break;
			}
			curStep = StepType.NULL;
			ChangeStepUI (step);
		}

		/// <summary>
		/// Activates only the page for stepType; NULL leaves all four pages inactive.
		/// </summary>
		private void ChangeStepUI(StepType stepType){
			curUIStep = stepType;
			chooseServerPage.SetActive(stepType == StepType.CHOOSE_SERVER);
			createPage.SetActive(stepType == StepType.CREATE);
			enterRoomPage.SetActive(stepType == StepType.ENTER_ROOM);
			leaveRoomPage.SetActive(stepType == StepType.LEAVE_ROOM);
		}

		private void Connect(int index){
			if (!connections.ContainsKey (index))
				return;
			RobotConnection rc = connections[index];
			// Registered before Connect is called; each call to Connect for the same robot adds
			// another handler.
			rc.connectCallbackDelegate += new BasicDelegateV<bool>((bool success) => {
				if(success){
					AddDelayFunc(Hello,index);
				}else{
					// The callback runs on a socket thread, so the removal (which updates the UI) is
					// queued for the main thread.
					AddDelayFunc(RemoveConnection,index);
				}
			});
			rc.Connect (serverHost,AppMode.Dance.getPort(),false);
		}

		/// <summary>
		/// Logs in with the robot's ID. If the server reports database, invalid_id or
		/// invalid.player, it instead creates the player, links the account and creates avatar 1,
		/// in that order. Only a login success or an avatar success counts toward CREATE; any other
		/// failure removes the robot.
		/// </summary>
		private void Hello(int index){
			if (!connections.ContainsKey (index))
				return;
			RobotConnection cm = connections[index];
			string str = CommonMessageHelper.GetInstance ().createHelloObject_Login (GetLoginID(index),ELoginAccountType.NAME_BASIC);
			Singleton<ThreadHelperBase>.GetInstance ().RequestResponse (str, (bool success, JsonData data, JsonData send) => {
				if (success) {
					AddStepCount (StepType.CREATE);
				} else {
					string errorMsg = string.Empty;
					string errorType = ThreadHelperBase.GetErrorType (data);
					if (errorType == "database" || errorType == "invalid_id" || errorType == "invalid.player") {
						errorMsg = CommonMessageHelper.GetInstance ().createHelloObject_Create (GetName(index));
						Singleton<ThreadHelperBase>.GetInstance ().RequestResponse (errorMsg,(bool secondSuccess, JsonData secondData, JsonData secondSend) => {
							if (secondSuccess) {
								string accountMsg = CommonMessageHelper.GetInstance().createLinkAccount(GetLoginID(index), ELoginAccountType.NAME_BASIC);
								Singleton<ThreadHelperBase>.GetInstance ().RequestResponse (accountMsg,(bool thirdSuccess, JsonData thirdData, JsonData thirdSend) => {
									if (thirdSuccess) {
										Singleton<ThreadHelperBase>.GetInstance().RequestResponse(CommonMessageHelper.GetInstance().createCreateAvatar(1),(bool forthSuccess, JsonData forthData, JsonData forthSend)=>{
											if(forthSuccess){
												AddStepCount (StepType.CREATE);
											}else{
												RemoveConnection(index);
											}
											return true;
										},cm);
									} else {
										RemoveConnection(index);
									}
									return true;
								}, cm);
							} else {
								RemoveConnection(index);
							}
							return true;
						}, cm);
					} else {
						RemoveConnection(index);
					}
				}
				return true;
			} , cm);
		}


		/// <summary>
		/// Asks the server to link this robot to linkID; success counts toward ENTER_ROOM, and
		/// failure removes the robot.
		/// </summary>
		private void EnterRoom(int index,int linkID){
			if (!connections.ContainsKey (index))
				return;
			RobotConnection cm = connections[index];
			string str = AlleRio.MessageHelper.GetInstance ().createLinkScreenObject (linkID,"Americano","JDP");
			Singleton<ThreadHelperBase>.GetInstance().RequestResponse(str,(bool success, JsonData dat, JsonData send)=>{
				if(success){
					AddStepCount(StepType.ENTER_ROOM);
				}else{
					RemoveConnection(index);
				}
				return true;
			},cm);
		}

		#region "steps"

		/// <summary>
		/// Connections are created before StartStep, so CheckStep compares against the full count
		/// rather than ending early at 0 &gt;= 0.
		/// </summary>
		public void StepCreate(int robotCount){
			CreateConnections(robotCount);
			StartStep (StepType.CREATE);
			for (int i = 0;i < robotCount;i++) {
				Connect (i);
			}
		}

		public void StepEnterRoom(int linkID){
			StartStep (StepType.ENTER_ROOM);
			for (int i = 0;i < robotCount;i++) {
				EnterRoom (i,linkID);
			}
		}

		/// <summary>
		/// Only stores the host and shows the create page; connecting waits for StepCreate.
		/// </summary>
		public void StepChooseServer(string host){
			serverHost = host;
			ChangeStepUI(StepType.CREATE);
		}
		#endregion

		private void ShieldTouch(bool val){
			shieldObj.SetActive (val);
		}

		/// <summary>
		/// Shows, for example, Step : CREATE on one line and 3/5 on the next.
		/// </summary>
		private void RefreshStepUI(){
			string str = "Step : " + curUIStep + "\n" + stepCount + "/" + connections.Count; 
			waitingText.text = str;
		}

		#region "dance"
		private delegate void NotifyDelegate(JsonData data,JsonData send,int index);

		/// <summary>
		/// Maps a notify's func field to its handler; the Add in RegisterNotify throws on a
		/// duplicate name.
		/// </summary>
		private Dictionary<string,NotifyDelegate> notifyDelegates = new Dictionary<string,NotifyDelegate>();

		private void RegisterAllNotify(){
			RegisterNotify ("notifyStartDance", OnNotifyDanceStart);
			RegisterNotify ("notifyCancelDance", OnNotifyCancelDance);
			RegisterNotify ("notifySelectSong", OnNotifySelectSong);
		}

		private void RegisterNotify(string func,NotifyDelegate nd){
			notifyDelegates.Add (func,nd);
		}

		/// <summary>
		/// Only robot 0 logs, so N robots do not repeat every message; funcs with no handler are
		/// otherwise ignored.
		/// </summary>
		private void OnNotify(JsonData data,JsonData send,int index){
			string func = BasicFunc.readString (data,"func");
			if (notifyDelegates.ContainsKey (func)) {
				if(index == 0){
					Debug.Log ("receive notify [" + func + "]");
				}
				notifyDelegates [func](data,send,index);
			}else if(index == 0) {
				Debug.Log ("no handler [" + func + "]");
			}
			
		}


		// Notifies come on the receive thread; dancingPlayers is changed on the main thread, where
		// Update reads it.
		private void OnNotifyDanceStart(JsonData data,JsonData send,int index){
			AddDelayFunc(AddDancingPlayer,index);
		}

		private void OnNotifyCancelDance(JsonData data,JsonData send,int index){
			AddDelayFunc(RemoveDancingPlayer,index);
		}

		/// <summary>
		/// Replies to a song selection by choosing coach 1, sent through the main-thread queue.
		/// </summary>
		private void OnNotifySelectSong(JsonData data,JsonData send,int index){
			string str = AlleRio.MessageHelper.GetInstance().createSetCoachObject(1);
			DelayRequest(index,str);
		}

		/// <summary>
		/// Maps a robot index to the last move number sent.
		/// </summary>
		private Dictionary<int,int> dancingPlayers = new Dictionary<int, int>();

		/// <summary>
		/// A repeated start notify keeps the existing count.
		/// </summary>
		private void AddDancingPlayer(int index){
			if(!dancingPlayers.ContainsKey(index)){
				dancingPlayers.Add(index,0);
			}
		}

		private void RemoveDancingPlayer(int index){
			if(dancingPlayers.ContainsKey(index)){
				dancingPlayers.Remove(index);
			}
		}

		private float dancingTime = 0;
		/// <summary>
		/// The timer resets to 0 instead of subtracting, so any overshoot is dropped; with frames
		/// of 0.4 s it returns true at 1.2 s and then starts over from zero.
		/// </summary>
		private bool CheckDancing(float deltaTime){
			dancingTime += deltaTime;
			if(dancingTime > SEND_SCORE_INTERVAL){
				dancingTime = 0;
				return true;
			}
			return false;
		}
		/// <summary>
		/// randomScore serves as both the rating value and a multiplier; for example, 2 gives
		/// addScore 60 and rating 2. The score sent with move MAX_MOVE is followed by a dance-end
		/// message, and the robot then stops dancing.
		/// </summary>
		private void PlayerSendScore(int index,int move){
			MoveInfo mi = new MoveInfo();
			int randomScore = BasicFunc.Random(3) + 1;
			mi.addScore = randomScore * 30;
			mi.rating = (DanceRatingType)randomScore;
			mi.moveNumber = move;
			string msg = AlleRio.MessageHelper.GetInstance().createPlayerScoreObject(mi);
			DelayRequest(index,msg);
			if(move >= MAX_MOVE){
				string endMsg = AlleRio.MessageHelper.GetInstance().createDanceEndObject(2345,null);
				DelayRequest(index,endMsg);
				RemoveDancingPlayer(index);
			}
		}

		#endregion
	}
}
