/*
 * Holds an int time, a float timestamp and two callbacks for other code to use; nothing here
 * invokes them.
 */
using System;

namespace Game.Client.Mono.Game {
    //该类用来控制计时
    public class GameTimer {
        public int _time;
        public float _timestamp;
        public Action<int> TimerChangeCB;
        public Action EndCB;

        /// <summary>
        /// Stores each argument unchanged, with no null or range checks.
        /// </summary>
        public GameTimer(int time, float timestamp, Action<int> Change, Action end) {
            this._time = time;
            this._timestamp = timestamp;
            this.TimerChangeCB = Change;
            this.EndCB = end;
        }
    }
}
