// Stand-in for Unity's legacy particles (ParticleEmitter, ParticleAnimator): state only, no particle is simulated.
namespace UnityEngine
{
	/// <summary>Legacy particle emitter: whether it emits continuously; bursts are accepted and dropped.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;

		public void Emit() { }
	}

	/// <summary>Legacy particle animator: the five colours a particle goes through.</summary>
	public sealed class ParticleAnimator : Component
	{
		private Color[] _colorAnimation = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.white };

		/// <summary>A copy of the colours, as in Unity: edit it and assign it back.</summary>
		public Color[] colorAnimation
		{
			get { return (Color[])_colorAnimation.Clone(); }
			set { _colorAnimation = (Color[])value.Clone(); }
		}
	}

	public partial class GameObject
	{
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}
}
