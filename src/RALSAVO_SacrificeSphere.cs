using System.Collections;
using UnityEngine;

/// <summary>
/// Light sphere of the Sacrifice spell: launched from above a sacrificed companion, it flies to the
/// Memory in Duration seconds along an arc that rises MaxHeight above the straight line at its
/// middle, then is destroyed.
/// </summary>
[AddComponentMenu("Scripts/Spells/RALSAVO_SacrificeSphere")]
public class RALSAVO_SacrificeSphere : MonoBehaviour
{
	private float _duration = 1.0f;
	private float _maxHeight = 2.0f;

	public float Duration
	{
		get { return _duration; }
		set { _duration = value; }
	}

	public float MaxHeight
	{
		get { return _maxHeight; }
		set { _maxHeight = value; }
	}

	public void Launch()
	{
		StartCoroutine(TravelCoroutine());
	}

	private IEnumerator TravelCoroutine()
	{
		Vector3 start = transform.position;
		float elapsed = 0.0f;

		while (elapsed < _duration && RALSAVO_Memory.Instance)
		{
			yield return null;
			if (!RALSAVO_Memory.Instance)
			{
				break;
			}

			elapsed += Time.deltaTime;
			float ratio = Mathf.Clamp01(elapsed / _duration);

			// Straight line to the Memory, raised by a parabola that is MaxHeight at the middle
			// and zero at both ends.
			Vector3 position = Vector3.Lerp(start, RALSAVO_Memory.Instance.transform.position, ratio);
			position.y += 4.0f * ratio * (1.0f - ratio) * _maxHeight;
			transform.position = position;
		}

		Destroy(gameObject);
	}
}
