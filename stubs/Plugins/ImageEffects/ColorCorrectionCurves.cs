// Stand-in for Unity's ColorCorrectionCurves image effect: holds its channel curves, renders nothing.
using UnityEngine;

/// <summary>
/// Maps each colour channel through a curve (input 0..1 to output). The curves start as the
/// identity, from (0, 0) to (1, 1). updateTextures asks for the lookup textures to be rebuilt from
/// the curves; as nothing is rendered here, the flag is only held.
/// </summary>
public class ColorCorrectionCurves : MonoBehaviour
{
	public AnimationCurve redChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public AnimationCurve greenChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public AnimationCurve blueChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public bool updateTextures = true;
}
