// Stand-in for Unity's Grayscale image effect: holds its amount, renders nothing.
using UnityEngine;

/// <summary>Turns the camera's picture grey by effectAmount (0 colour, 1 fully grey).</summary>
public class GrayscaleEffect : MonoBehaviour
{
	public float effectAmount = 1f;
}
