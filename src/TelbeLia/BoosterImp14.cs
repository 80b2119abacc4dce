/*
 * Holds hp at a fixed floor for a time. The first time hp drops below TriggerBorder, hp is raised
 * to the floor and a System.Timers.Timer is started for Duration seconds. Until the timer fires,
 * every call pins hp to the floor. After it fires, the next call returns true, which makes the
 * base class spend a charge.
 */
using System;
using System.Timers;
using JalveVia;
using LitJson;

namespace TelbeLia
{
	public class BoosterImp14 : BoosterBase
	{
		/// <summary>
		/// An absolute hp value, compared directly with hp.
		/// </summary>
		private float triggerBorder;

		private float duration;

		/// <summary>
		/// Set on the first drop below the floor and cleared by the timer callback.
		/// </summary>
		private bool lockState;

		/// <summary>
		/// Once set, each later call returns true without changing hp.
		/// </summary>
		private bool lockTimeOut;

		public BoosterImp14()
		{
		}

		protected override bool Excute(object obj)
		{
			HpInfo hpInfo;
			try
			{
				hpInfo = (HpInfo)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			if (this.lockState)
			{
				// While locked, hp is set to the floor whatever its value, even if it is above the
				// floor.
				hpInfo.hp = this.triggerBorder;
			}
			else
			{
				if (this.lockTimeOut)
				{
					return true;
				}
				if (hpInfo.hp < this.triggerBorder)
				{
					hpInfo.hp = this.triggerBorder;
					this.lockState = true;
					this.LockTimeOut();
				}
			}
			// Both the lock start and the locked state return false, so no charge is spent until
			// the lock has timed out.
			return false;
		}

		public override void InitInternal(JsonData arguments)
		{
			this.triggerBorder = float.Parse(arguments["TriggerBorder"].ToString());
			this.duration = float.Parse(arguments["Duration"].ToString());
		}

		private void LockTimeOut()
		{
			// Seconds are converted to milliseconds: Duration 2.5 gives 2500 ms.
			Timer timer = new Timer((double)(this.duration * 1000f));
			// The Elapsed handler runs on a thread-pool thread. It turns the timer off, so the
			// handler runs once.
			timer.Elapsed += delegate(object sender, ElapsedEventArgs e)
			{
				timer.Enabled = false;
				this.lockState = false;
				this.lockTimeOut = true;
			};
			timer.Enabled = true;
		}
	}
}
