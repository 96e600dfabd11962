// Stand-in for Unity's image-effect base class PostEffectsBase: renders nothing.
using UnityEngine;

/// <summary>Base of the camera image effects.</summary>
public class PostEffectsBase : MonoBehaviour
{
	/// <summary>Draws source_ into destination_ through the effect; nothing is drawn here.</summary>
	public virtual void OnRenderImage(RenderTexture source_, RenderTexture destination_)
	{
	}
}
