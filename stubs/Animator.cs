// Stand-in of the Unity engine (see README.md, "The stand-ins"): Animator, its parameters and its current
// state, and StateMachineBehaviour. Animator controllers are assets, not code: the current state is the one
// the host last played, and the host calls a state's OnStateEnter/OnStateExit.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Lists, not dictionaries, so that a clone made by Instantiate gets its own parameters.
        List<(string name, bool value)> bools = new List<(string, bool)>();
        List<(string name, float value)> floats = new List<(string, float)>();
        string state;

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value)
        {
            bools.RemoveAll(p => p.name == name);
            bools.Add((name, value));
        }

        public bool GetBool(string name) => bools.Find(p => p.name == name).value;

        public void SetFloat(string name, float value)
        {
            floats.RemoveAll(p => p.name == name);
            floats.Add((name, value));
        }

        public float GetFloat(string name) => floats.Find(p => p.name == name).value;

        /// <summary>Makes the named state the current one.</summary>
        public void Play(string stateName) => state = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state) { this.state = state; }

        /// <summary>True when the state is tagged t; here a state's tag is its name.</summary>
        public bool IsTag(string tag) => state == tag;
    }

    public class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
