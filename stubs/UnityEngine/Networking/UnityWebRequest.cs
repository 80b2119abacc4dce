// Stand-in for Unity's UnityEngine.Networking namespace. The game's files name it only in using
// lines and call nothing in it, so it holds just the namespace's main type, with no members.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
