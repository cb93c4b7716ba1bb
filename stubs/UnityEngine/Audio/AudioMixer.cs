// Stand-in for Unity's UnityEngine.Audio namespace: src imports it but uses none of its types.
namespace UnityEngine.Audio
{
}
