/*
 * Sets any RatingInfo to rating 1, whatever its current value, and spends a charge each time.
 */
using System;
using JalveVia;
using LitJson;

namespace TelbeLia
{
    public class BoosterImp999 : BoosterBase
    {
        public BoosterImp999() { }
        protected override bool Excute(object obj)
        {
            object t;
            try
            {
                // A failed cast returns false, so only a RatingInfo reaches the assignment and
                // spends a charge.
                t = (RatingInfo)obj;
            }
            catch (System.Exception)
            {
                return false;
            }
            RatingInfo info = (RatingInfo)t;

            // Unlike the other rating boosters there is no check on the current rating, so even a
            // rating of 0 becomes 1.
            info.rating = 1;

            return true;
        }

        public override void InitInternal(JsonData arguments)
        {

        }
    }
}
