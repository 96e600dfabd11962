/*
 * Each frame, shows the scene fog effect's m_DEBUGFog value in this object's GUIText, or a
 * not-found message.
 */
using UnityEngine;

[RequireComponent (typeof(GUIText))]

public class ShowDebugInfos : MonoBehaviour
{

	void Update()
	{
		GUIText guiText = GetComponent<GUIText>();
		if (guiText == null)
			return;

		VolumeFogEffect fog = FindObjectOfType(typeof(VolumeFogEffect)) as VolumeFogEffect;

		if (fog == null)
		{
			guiText.text = "Fog Volume not found !";
			return;
		}

		guiText.text = fog.m_DEBUGFog.ToString();

	}
}
