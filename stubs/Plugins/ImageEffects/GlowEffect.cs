// Stand-in for Unity's Glow image effect: a camera component with no settings the game reads; renders nothing.
using UnityEngine;

/// <summary>The glow image effect, switched on and off through enabled.</summary>
public class GlowEffect : MonoBehaviour
{
}
