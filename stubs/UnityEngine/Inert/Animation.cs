// Stand-in for Unity's UnityEngine.Animator (engine not rebuilt): keeps the last state asked for; nothing animates.
namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        // Stand-in only: the state name given to the last Play call.
        public string currentStateName { get; private set; }

        public void Play(string stateName) { currentStateName = stateName; }
    }
}
