// Stand-in for the Unity engine: UnityEngine.YieldInstruction, base of the engine's coroutine wait objects.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
