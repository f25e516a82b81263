// Stand-in for Unity's Animation and Animator: they record what they were asked to play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        /// <summary>Stand-in only: the clips asked for, in order.</summary>
        [NonSerialized] public List<string> Played = new List<string>();

        public bool Play(string animation)
        {
            Played.Add(animation);
            return true;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Stand-in only: the triggers set, in order.</summary>
        [NonSerialized] public List<string> Triggers = new List<string>();

        public bool isInitialized { get { return true; } }

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }
    }
}
