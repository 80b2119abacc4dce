/*
 * Scores one timed player move at a time against the movie clock. beginRecord reads the type of
 * CurrentJson, builds a fresh click, shake, direction or gesture recognizer with a time limit, and
 * turns recording on. Update then feeds that recognizer touch, mouse or accelerometer data each
 * frame, and ends the record when input finishes or the window is missed. endRecord asks the
 * active recognizer for a score, and addScore turns it into a rating, raises OnScoreResult and
 * logs it, at most once per moveId. CurrentJson and mouseUpEvent must be set before beginRecord is
 * called.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace TelbeLia
{
	public class Recognizer : MonoBehaviour
	{
        // Degine Custom Event
		public event OnScore OnScoreResult;

		public MovieSlider m_movieslider;

		private GestureRecognizer gestureRecognizer = new GestureRecognizer();

		private ClickRecognizer clickRecognizer;

		private DirectionRecognizer dirRecognizer;

		private ShakeRecognizer shakeRecognizer;

		/// <summary>
		/// True only between beginRecord and endRecord; an unforced endRecord does nothing while it
		/// is false.
		/// </summary>
		private bool m_isEnabled;

		private bool hasmouse;

		/// <summary>
		/// Keeps the last pointer position, so a frame with no touch reuses the previous value.
		/// </summary>
		private Vector3 virtualKeyPosition = Vector2.zero;

		/// <summary>
		/// Holds the type of the move being recorded, and -1 while none is.
		/// </summary>
		private int movetype;

		private MoveHintInfo m_currentRecogJson;

		/// <summary>
		/// Keys are the moveIds already scored; addScore checks them to reject a second score for
		/// the same move.
		/// </summary>
		public Hashtable m_recognizeFlag = new Hashtable();

		public MouseDownDelegate mouseDownEvent;

		public MouseMoveDelegate mouseMoveEvent;

		public MouseUpDelegate mouseUpEvent;

		public bool IsEnabled
		{
			get
			{
				return this.m_isEnabled;
			}
			set
			{
				this.m_isEnabled = value;
			}
		}

		public MoveHintInfo CurrentJson
		{
			get
			{
				return this.m_currentRecogJson;
			}
			set
			{
				this.m_currentRecogJson = value;
			}
		}

		private void OnEnable()
		{
			// Resets the state so recognition only resumes after beginRecord.
			this.movetype = -1;
			this.m_isEnabled = false;
		}

		private void OnDisable()
		{
			this.endRecord(false);
		}

		public void beginRecord()
		{
			this.movetype = this.m_currentRecogJson.type;
			// Type 0 is a gesture, 9 a click, 10 a shake, and any other value a direction swipe.
			// Each case builds a new recognizer, so no samples or times carry over from the
			// previous move.
			switch (this.movetype)
			{
			case 0:
				this.gestureRecognizer = new GestureRecognizer();
				this.gestureRecognizer.StartTime = 0;
				this.gestureRecognizer.EndTime = 0;
				this.gestureRecognizer.MaxTime = (int)this.m_currentRecogJson.end;
				break;
			case 9:
				this.clickRecognizer = new ClickRecognizer();
				// The delegate is invoked here, so it must already be assigned or the call throws.
				this.mouseUpEvent();
      
				// The click window extends past the note's timepoint by half the scaled offset.
				// For example, timepoint 1000, offset 200 and TapTimeMultiply 1 give 1000 + 200 *
				// 1 * 0.5 = 1100.
				int maxtime = (int)(this.m_currentRecogJson.timepoint + (float)NotesManager.getInstance().m_offset * NotesManager.getInstance().Params.TapTimeMultiply * 0.5f);
				this.clickRecognizer.setMaxTime(maxtime);
				break;
			case 10:
				this.mouseUpEvent();
				this.shakeRecognizer = new ShakeRecognizer();
				break;
			default:
				this.dirRecognizer = new DirectionRecognizer();
				this.dirRecognizer.StartTime = 0;
				// This uses the same formula as the click window but with SwipeTimeMultiply. For
				// example, timepoint 2000, offset 100 and multiplier 2 give a MaxTime of 2100.
				int timepoint = (int)(this.m_currentRecogJson.timepoint + (float)NotesManager.getInstance().m_offset * NotesManager.getInstance().Params.SwipeTimeMultiply * 0.5f);
				this.dirRecognizer.MaxTime = timepoint;
				break;
			}
			this.m_isEnabled = true;
		}

		/// <summary>
		/// With force true no score is computed, and only the enabled flag and move type are reset.
		/// </summary>
		public void endRecord(bool force = false)
		{
            // Do not compel stopping.
			if (!force)
			{
                // Return if have not enabled.
				if (!this.m_isEnabled)
				{
					return;
				}
				if (MoveTypeHelper.isClick(this.movetype))
				{
                    // Calculate click score.
					float clickresult = this.clickRecognizer.calcScore(this.m_currentRecogJson.timepoint);
                    // Write record.
					NavigationController.GetInstance().Write2Recordfile("[CLICK]score[" + clickresult + "].");
                    // Add score and call event function.
					this.addScore(clickresult, -1);
				}
				else if (MoveTypeHelper.isDirection(this.movetype))
				{
                    // Calculate direction score.
                    // Parameters: current time, direction.
					float dirresult = this.dirRecognizer.calcScore(this.m_currentRecogJson.timepoint, this.m_currentRecogJson.type);
                    // The score is 0 and time is not up, return.
					if (dirresult == 0f && this.m_movieslider.getMovieTimeInt() < this.dirRecognizer.MaxTime)
					{
						// Returning here leaves recording enabled, so a later swipe can still
						// score until MaxTime passes.
						return;
					}
                    // Add sound effect.
					if (dirresult > 0f)
					{
						SoundManager.GetInstance().PlayOneTimeSFX(AudioPathHelper.GetInstance().GetJDCMPhUiConSlideOs());
					}
                    // Write record.
					NavigationController.GetInstance().Write2Recordfile("[DIRECTION]dirscore[" + dirresult + "].");
                    // Add score and call event function.
					this.addScore(dirresult, -1);
				}
                // Add shake score.
				else if (MoveTypeHelper.isShake(this.movetype))
				{
                    // Calculate shake score.
					float shakeresult = this.shakeRecognizer.calcScore();
                    // Write record.
					NavigationController.GetInstance().Write2Recordfile("[SHAKE]score[" + shakeresult + "].");
                    // Add score and call event function.
					this.addScore(shakeresult, -1);
				}
				else if (MoveTypeHelper.isGesture(this.movetype))
				{
					float gestureRecognizerresult = this.gestureRecognizer.recognize(this.m_currentRecogJson);
					// A negative result means the gesture has not been recognized, so the record
					// stays open.
					if (gestureRecognizerresult < 0f)
					{
						return;
					}
                    // Add score and call event function.
					this.addScore(gestureRecognizerresult, -1);
					NavigationController.GetInstance().Write2Recordfile("[GESTURE]totalscore[" + gestureRecognizerresult + "].");
				}
				this.mouseUpEvent();
			}
			// This point is also reached on a forced stop, which turns recording off without
			// scoring.
			this.m_isEnabled = false;
			this.movetype = -1;
		}

		private void Update()
		{
			// While the game is paused, the pointer is released every frame and no input is
			// recognized.
			if (PauseGame.GetInstance().PauseState)
			{
				this.mouseUpEvent();
				return;
			}
			if (MoveTypeHelper.isShake(this.movetype))
			{
				// A shake only reads the accelerometer, so pointer input is ignored for this move
				// type.
				this.shakeRecognizer.addSample(Input.acceleration.x, Input.acceleration.y, Input.acceleration.z);
				return;
			}
			if (MoveTypeHelper.isClick(this.movetype))
			{
				// Here a click only ends when its window is missed; a tap is scored through
				// onPointClick.
				if (this.clickRecognizer.isMissTime(this.m_movieslider.getMovieTimeInt()))
				{
					this.endRecord(false);
				}
				return;
			}
			if (MoveTypeHelper.isDirection(this.movetype) && this.dirRecognizer.isMissTime(this.m_movieslider.getMovieTimeInt()))
			{
				this.endRecord(false);
				return;
			}
			if (this.m_isEnabled && MoveTypeHelper.isGesture(this.movetype) && this.gestureRecognizer.isMissTime(this.m_movieslider.getMovieTimeInt()))
			{
				this.endRecord(false);
				return;
			}
			// On phones the first touch is used; elsewhere the mouse is used while its button is
			// held.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				if (Input.touchCount > 0)
				{
					this.virtualKeyPosition = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
				}
			}
			else if (Input.GetMouseButton(0))
			{
				this.virtualKeyPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
			}
			Vector2 pos = BasicFunc.GetScreenPostion(this.virtualKeyPosition, NavigationController.GetInstance().getMainCamera(), base.GetComponent<RectTransform>());
			if (Input.GetMouseButtonDown(0))
			{
				// A press made while the energy bar button is held does not start a swipe.
				if (MoveTypeHelper.isDirection(this.movetype) && !EnergyBar.getInstance().isPressingBtn)
				{
					this.dirRecognizer.StartPosition = pos;
					this.dirRecognizer.StartTime = this.m_movieslider.getMovieTimeInt();
				}
				else if (MoveTypeHelper.isGesture(this.movetype) && !EnergyBar.getInstance().isPressingBtn)
				{
					this.gestureRecognizer.StartTime = this.m_movieslider.getMovieTimeInt();
					// If the press lands close to the move's start, the move sound plays. For
					// example, start 5000, press 5080 and m_offset2 100 give 80 < 100, so the
					// sound plays.
					float num = Mathf.Abs((float)(this.gestureRecognizer.StartTime - this.m_currentRecogJson.start));
					if (num < (float)NotesManager.getInstance().m_offset2)
					{
						Singleton<EventManager>.GetInstance().SendEvent(EventSignal.PlayMoveSound, null, false);
					}
					// Clearing the points makes the gesture path begin at this press.
					this.gestureRecognizer.clearPoints();
				}
				this.mouseDownEvent(pos);
				return;
			}
			if (Input.GetMouseButton(0))
			{
				if (MoveTypeHelper.isDirection(this.movetype) && !EnergyBar.getInstance().isPressingBtn)
				{
					this.dirRecognizer.EndPosition = pos;
				}
				else if (MoveTypeHelper.isGesture(this.movetype) && !EnergyBar.getInstance().isPressingBtn)
				{
					// The gesture gets the raw screen position with y negated, not pos, along with
					// the frame time.
					this.gestureRecognizer.addPoint(new Vector3(this.virtualKeyPosition.x, -this.virtualKeyPosition.y, 0f), Time.deltaTime);
				}
				this.mouseMoveEvent(pos);
				return;
			}
			if (Input.GetMouseButtonUp(0))
			{
				// StartTime is 0 unless a press was recorded after beginRecord, so a release
				// without a press ends nothing.
				if (MoveTypeHelper.isDirection(this.movetype) && this.dirRecognizer.StartTime != 0)
				{
					this.dirRecognizer.EndPosition = pos;
					this.endRecord(false);
				}
				else if (MoveTypeHelper.isGesture(this.movetype))
				{
					this.gestureRecognizer.EndTime = this.m_movieslider.getMovieTimeInt();
					this.endRecord(false);
				}
				this.mouseUpEvent();
			}
		}

		/// <summary>
		/// Stamps the tap with the movie time and scores it at once.
		/// </summary>
		public void onPointClick()
		{
			if (PauseGame.GetInstance().PauseState)
			{
				return;
			}
			if (MoveTypeHelper.isClick(this.movetype))
			{
				this.clickRecognizer.setClickTime(this.m_movieslider.getMovieTimeInt());
				this.endRecord(false);
			}
		}

		// 檢查是否已經計算過分數, 將特定資訊播送至note/effect script
		public void addScore(float score, int moveId = -1)
		{
			// A moveId of -1 means the current move.
			if (moveId == -1)
			{
				moveId = this.CurrentJson.moveId;
			}
			if (this.m_recognizeFlag.Contains(moveId))
			{
				UnityEngine.Debug.Log("double recognize, moveId[" + moveId + "].");
				return;
			}

            // Send event.
			this.OnScoreResult(BasicFunc.getTouchRatingbyScore(score), this.CurrentJson.type);
            // Mark as recognized.
			this.m_recognizeFlag.Add(moveId, true);
			// The rating is computed again here from the same score for the log line.
			NavigationController.GetInstance().Write2Recordfile("[Rating] rating[" + BasicFunc.getTouchRatingbyScore(score) + "].");
		}

		/// <summary>
		/// Receives the rating derived from the score and the move type.
		/// </summary>
		public delegate void OnScore(int result, int movetype);
	}
}
