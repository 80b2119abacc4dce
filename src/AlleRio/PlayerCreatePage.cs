/*
 * Drives the first-run character creation screen as a small phase machine: the player types a
 * nickname, it is checked locally and then sent to LoginManager.SetPlayerName, and on success the
 * page moves on to picking one of two avatar models, whose index is sent to CreateProfile.
 * setCurrentPhase is the only place that changes m_currentPhase, and it calls currentPhaseStarted
 * to hide the phase panels and show the ones for the new phase. Awake adds the buttons and click
 * handlers that the later phases rely on, and Start then enters InputCharacterName with the stored
 * profile name prefilled. m_currentPhase and m_selectedAvatar are shared by the click handlers,
 * set_selected_avatar and currentPhaseStarted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AlleRio {
	public class PlayerCreatePage : MonoBehaviourPanel {

		/// <summary>
		/// Phase order matters because AutoIncreasePhase moves to the next value by adding one, so
		/// inserting or reordering entries changes where it lands. None is the field's default
		/// value, so the first setCurrentPhase call always counts as a change.
		/// </summary>
		public enum _PhaseEnum {
			None,
			UNUSE_Welcome,
			InputCharacterName,
			UNUSE_NameInputted,
			SelecteAvatar_1,
			SelecteAvatar_2,
			FinalSuccess,
		}
		/// <summary>
		/// AVATAR1_* strings belong to index 0 and AVATAR2_* strings to index 1 in
		/// set_selected_avatar and FinalSuccess. AVATAR_CLAIM takes the chosen avatar name as {0}.
		/// </summary>
		public const string AVATAR1_NAME = "潮小美";
		public const string AVATAR1_DESC = "青春，活力，直率的美少女潮小美，没有什么比舞蹈更让她愉悦的了。";
		public const string AVATAR2_NAME = "动感小飞";
		public const string AVATAR2_DESC = "超萌正太动感小飞，别看他年纪小，炫酷的街舞是他活力动感的代名词。";
		public const string AVATAR_SELECT = "选择一个你喜欢的角色";
		public const string AVATAR_CLAIM = "恭喜你获得了“{0}”";

		/// <summary>
		/// Warnings written into warningText by the name-confirm handler; WARNING_5 is used for
		/// both the sensitive-word check and the ban list.
		/// </summary>
		public const string AVATAR_WARNING_1 = "*该昵称已经被使用";
		public const string AVATAR_WARNING_2 = "*昵称不能为空";
		public const string AVATAR_WARNING_3 = "*昵称不能含有空白";
		public const string AVATAR_WARNING_4 = "*昵称只能包含文字和符号";
		public const string AVATAR_WARNING_5 = "*昵称中含有敏感内容";
		public const string AVATAR_WARNING_6 = "*昵称只能包含6个中文字或12个英文字";

		/// <summary>
		/// Model paths loaded into avatar1 and avatar2 in Awake.
		/// </summary>
		public const string AVATAR1_ANIM = "ArtWorks/Character/chr_basicfemale_skin02/character.json";
		public const string AVATAR2_ANIM = "ArtWorks/Character/chr_sportboy_skin02/character.json";

		public JalveVia.AvatarBodyPanel avatar1;
		public JalveVia.AvatarBodyPanel avatar2;

		/// <summary>
		/// Animators that receive the avatar_big, avatar_small and avatar_final triggers for each
		/// avatar.
		/// </summary>
		public Animator m_Avatar1RawImage;
		public Animator m_Avatar2RawImage;


		public Button buttonConfirmAvatar;
		public InputField inputPlayerName;
		public Button buttonConfirmPlayerName;
		public Text warningText;
		public Text NameTextTitle;

		public GameObject phase_Welcome;					//欢迎提示页
		public GameObject phase_InputCharacterName;			//B输入角色名提示页
		public GameObject phase_NameInpuptted;				//C玩家创建完名称
		public GameObject phase_SelectAvatar;
		public GameObject phase_SelectAvatar_Sub1;
		public GameObject phase_SelectAvatar_Sub2;			//选择avatar页
		public GameObject phase_FinalSuccess;				//祝贺玩家创建角色成功

		private _PhaseEnum m_currentPhase;

		/// <summary>
		/// -1 means nothing is picked, 0 is avatar1 and 1 is avatar2. buttonConfirmAvatar ignores
		/// clicks while the value is -1 and otherwise passes it unchanged to CreateProfile.
		/// </summary>
		private int m_selectedAvatar = -1;

		//角色信息文本
		public Text avatarName;
		public Text avatarDesc;
		public Text avatarClaimed;

		/// <summary>
		/// Parents that the chosen avatar is moved under in FinalSuccess; currentPhaseStarted moves
		/// both avatars back under phase_SelectAvatar on every phase change.
		/// </summary>
		public RectTransform avatarMoveToHere1;
		public RectTransform avatarMoveToHere2;

		/// <summary>
		/// Registers each serialized reference with uiCheck under a label. The avatar entries also
		/// ask for a SelectionStatus component, which set_selected_avatar and the FinalSuccess
		/// branch fetch with GetComponent.
		/// </summary>
		protected override  MonoBehaviourUICheckable.UICheck checkUIValidation(MonoBehaviourUICheckable.UICheck uiCheck) {
			base.checkUIValidation(uiCheck)
				.contains(phase_NameInpuptted, "phase_AvatarAnim")
			.contains(phase_Welcome, "phase_Welcome")
			.contains(phase_InputCharacterName, "phase_InputCharacterName")
			.contains(phase_SelectAvatar, "phase_SelectAvatar")
			.contains(phase_FinalSuccess, "phase_FinalSuccess")
			.contains(inputPlayerName, "inputPlayerName")
			.contains(buttonConfirmPlayerName, "buttonConfirmPlayerName")
			.contains(warningText, "warningText")
			.contains(MonoBehaviourUICheckable.checkUI(avatar1).hasComponent<SelectionStatus>(string.Empty) , "avatar1")
			.contains(MonoBehaviourUICheckable.checkUI(avatar2).hasComponent<SelectionStatus>(string.Empty) , "avatar2")
			.contains(buttonConfirmAvatar, "buttonConfirmAvatar")
			.contains(avatarDesc, "avatarDesc")
			.contains(avatarName, "avatarName")
			.contains(avatarClaimed, "avatarClaimed")
			.contains(NameTextTitle, "NameTextTitle")
			.contains(avatarMoveToHere1 , "avatarMoveToHere1")
			.contains(avatarMoveToHere2 , "avatarMoveToHere2")
			;
			return uiCheck;
		}


		private void Awake() {

			// The AddButtonClickEvent calls below fetch a Button with GetComponent, so
			// MakeClickButton supplies one when the panel or avatar has none.
			MakeClickButton(this.phase_Welcome);
			MakeClickButton(this.phase_FinalSuccess);
			MakeClickButton(this.phase_NameInpuptted);
			MakeClickButton(this.avatar1.gameObject);
			MakeClickButton(this.avatar2.gameObject);

			avatar1.SetModel(AVATAR1_ANIM);
			avatar2.SetModel(AVATAR2_ANIM);

			BasicFunc.AddButtonClickEvent(this.phase_Welcome.GetComponent<Button>(), () => {
				this.setCurrentPhase(_PhaseEnum.InputCharacterName);
			});
			BasicFunc.AddButtonClickEvent(this.phase_NameInpuptted.GetComponent<Button>(), () => {
				this.setCurrentPhase(_PhaseEnum.SelecteAvatar_1);
			});
			BasicFunc.AddButtonClickEvent(this.phase_FinalSuccess.GetComponent<Button>(), () => {
				Singleton<PageController>.GetInstance().replaceTopPage(PageEnum.HOME);
			});
			// Checks run in a fixed order: empty, whitespace, character class, sensitive words,
			// ban list, then length. The first failure writes its warning and returns without
			// sending any request. Trim removes whitespace only at the ends, so spaces inside the
			// name still reach the whitespace check.
			BasicFunc.AddButtonClickEvent(this.buttonConfirmPlayerName, () => {

			this.warningText.text = string.Empty;
			string inputName = this.inputPlayerName.text.Trim();



			if (string.Empty == inputName) {
				this.warningText.text = AVATAR_WARNING_2;
				return;
			}

			for (int i = 0; i < inputName.Length; ++i) {
				char c = inputName[i];
				// Whitespace is tested first so it gets its own message, because it would also
				// fail the letter-or-punctuation test below.
				if (char.IsWhiteSpace(c)) {
					this.warningText.text = AVATAR_WARNING_3;
					return;
				}	
				if (!(char.IsLetterOrDigit(c) || char.IsPunctuation(c))) {
					this.warningText.text = AVATAR_WARNING_4;
					return;
				}
			}

			string wrongword = Singleton<SensitiveWordsManager>.GetInstance().checkNickname(inputName);
			if(wrongword != string.Empty) {
				this.warningText.text = AVATAR_WARNING_5;
				return;
			}

			if(BanListManager.isBan(inputName)){
				this.warningText.text = AVATAR_WARNING_5;
				return;
			}

			// checkNameLengthLegal also rewrites inputPlayerName.text with a cut prefix, while
			// inputName keeps the full string that is sent.
			if(checkNameLengthLegal(inputName) == false){
				this.warningText.text = AVATAR_WARNING_6;
				return;
			}

			// The page only advances after the server accepts the name, and NameTextTitle is then
			// set to the trimmed name.
			GlobalBehaviour.LoginManager.SetPlayerName(inputName).callback((bool success, JalveVia.LoginManager.SetPlayerNameResult result) => {
				if (success) {
					setCurrentPhase(_PhaseEnum.SelecteAvatar_1);
					this.NameTextTitle.text = inputName;
				}
				else if (result.error_id == "duplicate_name") {
						// A duplicate that equals LoginManager.profileName, the value Start
						// prefills, is handled like a success so the player can keep that name.
						// Any other duplicate shows WARNING_1 and sends a tracking event.
						if (GlobalBehaviour.LoginManager.profileName == inputName) {
							setCurrentPhase(_PhaseEnum.SelecteAvatar_1);
							this.NameTextTitle.text = inputName;
							return true;
						}

					this.warningText.text = AVATAR_WARNING_1;
					Singleton<TrackingManager>.GetInstance().SendCheck_Point2_Named_Error();
				}
				else {
					// Other failures show the server's message in a notification and leave the
					// page on the name phase.
					NotifyPanel.SendNotify(result.error_message);
				}
				return true;
			});
			});
			// Avatar clicks map to indices 0 and 1, and set_selected_avatar ignores them outside
			// the two avatar phases.
			BasicFunc.AddButtonClickEvent(this.avatar1.GetComponent<Button>(), () => {
				this.set_selected_avatar(0);
			});
			BasicFunc.AddButtonClickEvent(this.avatar2.GetComponent<Button>(), () => {
				this.set_selected_avatar(1);
			});
			// Filters each typed character before it enters the field; see onValidateInput.
			this.inputPlayerName.onValidateInput += this.onValidateInput;
			BasicFunc.AddButtonClickEvent(this.buttonConfirmAvatar, () => {
				if (this.m_selectedAvatar == -1) return;
				// The page only reaches FinalSuccess after CreateProfile succeeds; on failure the
				// selection stays and the server message is shown.
				GlobalBehaviour.LoginManager.CreateProfile(this.m_selectedAvatar).callback((bool success, JalveVia.LoginManager.CreateProfileResult result) => {
					if (success) {
						setCurrentPhase(_PhaseEnum.FinalSuccess);
					}
					else {
						NotifyPanel.SendNotify(result.error_message);
					}
					return true;
				});

			});
		}

		/// <summary>
		/// Applies a pick to both avatars at once, enlarging and unlocking touch on the chosen one
		/// while shrinking and blocking the other, and updates the name and description texts.
		/// Calls made outside SelecteAvatar_1 and SelecteAvatar_2 return without any change.
		/// </summary>
		private void set_selected_avatar(int avatarIdx) {
			if (this.m_currentPhase != _PhaseEnum.SelecteAvatar_2
				&& this.m_currentPhase != _PhaseEnum.SelecteAvatar_1)
				return;

			// Used so the hello animation plays only when the pick changes, not when the same
			// avatar is chosen again.
			bool hasChanged = (this.m_selectedAvatar != avatarIdx);

			this.m_selectedAvatar = avatarIdx;

			if (avatarIdx == 0) {//玩家选择潮小美
				// The chosen avatar is enlarged and accepts touch, while the other shrinks and has
				// touch blocked. The chosen avatar's own Button is disabled so it cannot be
				// clicked again.
				m_Avatar1RawImage.SetTrigger("avatar_big");
				avatar1.Live2dAppModel.SetBlockTouchAction(false);

				m_Avatar2RawImage.SetTrigger("avatar_small");
				avatar2.Live2dAppModel.SetBlockTouchAction(true);

				this.avatar1.GetComponent<SelectionStatus>().SetSelected(true);
				this.avatar2.GetComponent<SelectionStatus>().SetSelected(false);
				this.avatar1.GetComponent<Button>().enabled = false;
				this.avatar2.GetComponent<Button>().enabled = true;

				avatarName.text = AVATAR1_NAME;
				avatarName.alignment = TextAnchor.LowerLeft;
				avatarDesc.text = AVATAR1_DESC;



				if (hasChanged)
					this.avatar1.playAnimation("hello");
			}
			else if (avatarIdx == 1) {
				m_Avatar1RawImage.SetTrigger("avatar_small");
				avatar1.Live2dAppModel.SetBlockTouchAction(true);

				m_Avatar2RawImage.SetTrigger("avatar_big");
				avatar2.Live2dAppModel.SetBlockTouchAction(false);
					
				this.avatar1.GetComponent<SelectionStatus>().SetSelected(false);
				this.avatar2.GetComponent<SelectionStatus>().SetSelected(true);
				this.avatar1.GetComponent<Button>().enabled = true;
				this.avatar2.GetComponent<Button>().enabled = false;

				avatarName.text = AVATAR2_NAME;
				avatarName.alignment = TextAnchor.LowerLeft;
				avatarDesc.text = AVATAR2_DESC;

				if (hasChanged)
					this.avatar2.playAnimation("hello");
			}
			else {//没有选择
				// Index -1, sent when SelecteAvatar_1 starts, clears both selections and shows the
				// AVATAR_SELECT prompt centred.
				this.avatar1.GetComponent<SelectionStatus>().SetSelected(false);
				this.avatar2.GetComponent<SelectionStatus>().SetSelected(false);
				this.avatar1.GetComponent<Button>().enabled = true;
				this.avatar2.GetComponent<Button>().enabled = true;

				avatarName.text = AVATAR_SELECT;
				avatarName.alignment = TextAnchor.MiddleCenter;
				avatarDesc.text = string.Empty;

			}
			// The first real pick in SelecteAvatar_1 moves to SelecteAvatar_2, whose start
			// re-enables both avatar Buttons after the disabling above. Later picks stay in
			// SelecteAvatar_2.
			if (this.m_selectedAvatar >= 0 && this.m_currentPhase == _PhaseEnum.SelecteAvatar_1) {
				this.setCurrentPhase(_PhaseEnum.SelecteAvatar_2);
			}
		}
		/// <summary>
		/// Adds a Button only when one is missing. If the object has no Image, a fully transparent
		/// one is added first so the Button has a graphic that can receive clicks without drawing
		/// anything.
		/// </summary>
		void MakeClickButton(GameObject phase) {
			if (phase.GetComponent<Button>() == null) {
				if (phase.GetComponent<Image>() == null) {
					phase.AddComponent<Image>();
					phase.GetComponent<Image>().color = new Color(1, 1, 1, 0);
				}
				phase.AddComponent<Button>();
			}
		}

		private void Start() {
			// Enters the name phase and prefills the field with the stored profile name.
			this.setCurrentPhase(_PhaseEnum.InputCharacterName);
			inputPlayerName.text = GlobalBehaviour.LoginManager.profileName;
		}

		void setCurrentPhase (_PhaseEnum phase) {
			// Does nothing when the phase is unchanged, so currentPhaseStarted runs once per real
			// transition.
			if (this.m_currentPhase != phase) {
				this.m_currentPhase = phase;
				this.currentPhaseStarted();
			}
		}

		void currentPhaseStarted() {
			// Every single-phase panel is hidden first, and the branch below turns on only the
			// panels that the new phase needs.
			this.phase_Welcome.gameObject.SetActive(false);
			this.phase_InputCharacterName.gameObject.SetActive(false);
			this.phase_NameInpuptted.gameObject.SetActive(false);
			this.phase_FinalSuccess.gameObject.SetActive(false);

			// Cancels any pending delayed call to AutoIncreasePhase so a timer from the previous
			// phase cannot advance the new one.
			CancelInvoke("AutoIncreasePhase");
			// Both avatars are put back under phase_SelectAvatar on every transition, undoing the
			// FinalSuccess move. Passing false keeps their local position, rotation and scale, now
			// relative to the new parent.
			this.avatar1.GetComponent<RectTransform>().SetParent(this.phase_SelectAvatar.GetComponent<RectTransform>(), false);
			this.avatar2.GetComponent<RectTransform>().SetParent(this.phase_SelectAvatar.GetComponent<RectTransform>(), false);
			if (this.m_currentPhase == _PhaseEnum.UNUSE_Welcome) {
				this.phase_SelectAvatar.gameObject.SetActive(false); 
				this.phase_Welcome.gameObject.SetActive(true);
				Singleton<TrackingManager>.GetInstance().SendCheck_Point1_Welcome();
			}
			else if (this.m_currentPhase == _PhaseEnum.InputCharacterName) {
				this.phase_SelectAvatar.gameObject.SetActive(false); 
				this.warningText.text = string.Empty;
				this.phase_InputCharacterName.gameObject.SetActive(true);
			}
			else if (this.m_currentPhase == _PhaseEnum.UNUSE_NameInputted) {
				this.phase_SelectAvatar.gameObject.SetActive(false); 
				this.phase_NameInpuptted.gameObject.SetActive(true);
			}
			else if (this.m_currentPhase == _PhaseEnum.SelecteAvatar_1) {
				Singleton<TrackingManager>.GetInstance().SendCheck_Point2_Named();
				this.phase_SelectAvatar.gameObject.SetActive(true);
				this.phase_SelectAvatar_Sub1.gameObject.SetActive(true);
				this.phase_SelectAvatar_Sub2.gameObject.SetActive(false);
				this.avatar1.gameObject.SetActive(true);
				this.avatar2.gameObject.SetActive(true);
				// Starting the first avatar phase clears any earlier pick. m_currentPhase is
				// already set at this point, so the guard in set_selected_avatar lets the call
				// through.
				this.set_selected_avatar(-1);
			}
			else if (this.m_currentPhase == _PhaseEnum.SelecteAvatar_2) {
				this.phase_SelectAvatar.gameObject.SetActive(true);
				this.phase_SelectAvatar_Sub1.gameObject.SetActive(false);
				this.phase_SelectAvatar_Sub2.gameObject.SetActive(true);
				this.avatar1.GetComponent<Button>().enabled = true;
				this.avatar2.GetComponent<Button>().enabled = true;
			}

			else if (this.m_currentPhase == _PhaseEnum.FinalSuccess) {
				this.phase_FinalSuccess.gameObject.SetActive(true);
				// Both avatars are hidden, then only the chosen one is shown again under its final
				// anchor. phase_SelectAvatar is hidden afterwards, and this no longer hides that
				// avatar because it has been moved to another parent.
				this.avatar1.GetComponent<Button>().enabled = false;
				this.avatar2.GetComponent<Button>().enabled = false;
				this.avatar1.gameObject.SetActive(false);
				this.avatar2.gameObject.SetActive(false);
				if (this.m_selectedAvatar == 0) {

					this.avatar1.gameObject.SetActive(true);
					this.avatar1.GetComponent<RectTransform>().SetParent(avatarMoveToHere1, false);

					m_Avatar1RawImage.SetTrigger("avatar_final");
					avatar1.Live2dAppModel.SetBlockTouchAction(false);


					this.avatar1.GetComponent<SelectionStatus>().SetSelected(false);
					this.avatarClaimed.text = string.Format(AVATAR_CLAIM, AVATAR1_NAME);
					this.avatar1.playAnimation("happy");
				}
				else if (this.m_selectedAvatar == 1) {

					this.avatar2.gameObject.SetActive(true);
					this.avatar2.GetComponent<RectTransform>().SetParent(avatarMoveToHere2, false);

					m_Avatar2RawImage.SetTrigger("avatar_final");
					avatar2.Live2dAppModel.SetBlockTouchAction(false);

					this.avatar2.GetComponent<SelectionStatus>().SetSelected(false);
					this.avatarClaimed.text = string.Format(AVATAR_CLAIM, AVATAR2_NAME);
					this.avatar2.playAnimation("happy");
				}
				this.phase_SelectAvatar.gameObject.SetActive(false);
				Singleton<TrackingManager>.GetInstance().SendCheck_Point3_Character();
			}
		}

		void AutoIncreasePhase (){
			// Adds one to the enum value; for example, SelecteAvatar_1 becomes SelecteAvatar_2.
			setCurrentPhase(this.m_currentPhase + 1);
		}

		/// <summary>
		/// Unity calls this for each typed character, and returning '\0' drops it, so only letters,
		/// digits and punctuation can be typed. It also clears the warning on every keystroke.
		/// </summary>
		private char onValidateInput(string text, int charindex, char ch) {
			this.warningText.text = string.Empty;
			if (char.IsLetterOrDigit(ch)) return ch;
			if (char.IsPunctuation(ch)) return ch;
			return '\0';
		}

		/// <summary>
		/// Counts each CJK ideograph in U+4E00..U+9FBB as 2 and any other character as 1, and
		/// passes when the total is at most GameRule.MAX_USERNAME_LENGTH. For "ab" followed by two
		/// ideographs, the total is 1+1+2+2 = 6.
		/// </summary>
		bool checkNameLengthLegal(string text){
			int len = 0;

			string temp_text = "";
			char[] datas = text.ToCharArray();
			for (int i = 0; i < datas.Length; i ++) {
				// A character is copied into temp_text while the count before it is below the
				// limit. This means an ideograph that starts one unit below the limit is still
				// copied.
				if (len < GameRule.MAX_USERNAME_LENGTH) {
					temp_text += text [i];
				}

				if(datas[i] >= '一' && datas[i] <= '\u9FBB') {
					len += 2;
				}
				else {
					len += 1;
				}
			}

			inputPlayerName.text = temp_text;
			return len <= GameRule.MAX_USERNAME_LENGTH;
		}
	}
}
