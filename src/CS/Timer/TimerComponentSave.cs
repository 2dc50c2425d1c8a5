/*
 * Save pack for one TimerComponent. Save copies the timer's ID, counting flag and remaining time.
 * AfterLoad finds the timer with that ID in the kitchen object container and restarts it with the
 * saved time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.Timer
{
    internal class TimerComponentSave : ISavePack
    {
        public int ID;
        public bool isCounting;
        public float currentTime;

        public static ISavePack Save(TimerComponent timer)
        {
            TimerComponentSave package = new TimerComponentSave();
            package.isCounting = timer.IsCountingDown;
            package.currentTime = timer.RemainingTime;
            package.ID = timer.ID;
            return package;
        }

        public void AfterLoad()
        {
            // With no object container, an empty list is used, which leads to the "not found"
            // error.
            var timers = Game.KitchenServices?.ObjectContainer?.GetObjects<TimerComponent>()
                .Where(timerT => timerT.ID == ID) ?? new List<TimerComponent>();

            var enumerable = timers as TimerComponent[] ?? timers.ToArray();
            if (enumerable.Count() == 1)
            {
                var timer = enumerable.First();

                // Only a timer that was counting is restored; a stopped timer's saved time is not
                // applied.
                if (isCounting)
                    timer.ResetCounting(currentTime);
            }
            else if (enumerable.Count() > 1)
                UnityEngine.Debug.LogErrorFormat("More than one {0} with id {1} was found", typeof(TimerComponent), ID);
            else UnityEngine.Debug.LogErrorFormat("No {0} with id {1} was found", typeof(TimerComponent), ID);
        }

        public void BeforeSave()
        {
            
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
            
        }
    }
}
