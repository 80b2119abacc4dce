/*
 * RebornInfo is a flag object that starts out false. BoosterImp18 sets the flag on any RebornInfo
 * it receives and spends a charge, and it reads no JSON arguments.
 */
using System;
using JalveVia;
using LitJson;
namespace TelbeLia
{
	public class RebornInfo
	{
		public bool reborn;

		public RebornInfo()
		{
			this.reborn = false;
		}
	}
	public class BoosterImp18 : BoosterBase
	{
		public BoosterImp18()
		{
		}

		protected override bool Excute(object obj)
		{
			RebornInfo rebornInfo;
			try
			{
				rebornInfo = (RebornInfo)obj;
			}
			catch (Exception ex)
			{
				return false;
			}
			rebornInfo.reborn = true;
			return true;
		}

		public override void InitInternal(JsonData arguments)
		{
		}
	}
}
