using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    public static class TimeManager
    {
        /// <summary>
        /// The seconds the current frame covers; speeds per second are scaled by it.
        /// </summary>
        public static float FrameTime
        {
            get { return Time.deltaTime; }
        }
    }
}
