/*
 * Builds a table from each AnimationState's integer value to its member name once, in the static
 * constructor. AsString then looks names up without calling Enum.GetName again.
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.StrategyGameKit
{
    public static class AnimationStateExtensions
    {
        /// <summary>
        /// 枚举对应的字符串
        /// </summary>
        private static Dictionary<int, string> animationStatesAsStrings;

        static AnimationStateExtensions()
        {
            animationStatesAsStrings = new Dictionary<int, string>();

            foreach (AnimationState animationState in Enum.GetValues(typeof(AnimationState)))
            {
                // Dictionary.Add throws if two members share a numeric value, so each value needs
                // a unique name.
                animationStatesAsStrings.Add((int) animationState, Enum.GetName(typeof(AnimationState), animationState));
            }
        }

        public static string AsString(this AnimationState state)
        {
            // A value that is not a defined member throws KeyNotFoundException.
            return animationStatesAsStrings[(int)state];
        }
    }
}
