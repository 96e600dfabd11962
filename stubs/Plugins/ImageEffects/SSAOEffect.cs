// Stand-in for Unity's screen-space ambient occlusion image effect: renders nothing.
using UnityEngine;

/// <summary>The ambient occlusion image effect, switched on and off through enabled.</summary>
public class SSAOEffect : MonoBehaviour
{
}
