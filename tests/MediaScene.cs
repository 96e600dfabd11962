using System;
using UnityEngine;

/// <summary>Scene pieces for the media, camera and tools tests, built as a scene would hold them.</summary>
public static class MediaScene
{
	/// <summary>An inactive object with those components: set their fields, then activate it, as a scene loads.</summary>
	public static GameObject Inactive(string name_, params Type[] components_)
	{
		GameObject go = new GameObject(name_);
		go.active = false;
		foreach (Type t in components_) go.AddComponent(t);
		return go;
	}

	/// <summary>A dialogue of the scene, found by its name: pairs of entry id and side.</summary>
	public static CYREVIO_DialogueInstance Dialogue(string name_, params object[] entries_)
	{
		GameObject go = Inactive(name_);
		DialogueEntry[] entries = new DialogueEntry[entries_.Length / 2];
		for (int i = 0; i < entries.Length; i++)
		{
			entries[i] = new DialogueEntry();
			entries[i]._id = (string)entries_[2 * i];
			entries[i]._align = (Align)entries_[2 * i + 1];
		}
		go.AddComponent<CYREVIO_DialogueInstance>().entries = entries;
		go.active = true;
		return go.GetComponent<CYREVIO_DialogueInstance>();
	}

	/// <summary>A subtitle set of the scene: (time or frame, duration, text id) triples.</summary>
	public static void Subtitles(string name_, bool byFrame_, params object[] entries_)
	{
		GameObject go = Inactive(name_, typeof(CYREVIO_SubtitleInstance));
		CYREVIO_SubtitleEntry[] entries = new CYREVIO_SubtitleEntry[entries_.Length / 3];
		for (int i = 0; i < entries.Length; i++)
		{
			entries[i] = new CYREVIO_SubtitleEntry();
			entries[i]._time = Convert.ToSingle(entries_[3 * i]);
			entries[i]._frame = Convert.ToInt32(entries_[3 * i]);
			entries[i]._duration = Convert.ToSingle(entries_[3 * i + 1]);
			entries[i]._textId = (string)entries_[3 * i + 2];
		}
		Program.Set(go.GetComponent<CYREVIO_SubtitleInstance>(), "_entries", entries);
		Program.Set(go.GetComponent<CYREVIO_SubtitleInstance>(), "_useFrameInsteadOfTime", byFrame_);
		go.active = true;
	}

	/// <summary>The dialogue portrait's thirteen expression layers, as the managers prefab holds them.</summary>
	public static UIButton Portrait()
	{
		UIButton portrait = GameObject.Find("Portrait").GetComponent<UIButton>();
		portrait.layers = new SpriteRoot[13];
		for (int i = 0; i < 13; i++)
		{
			GameObject layer = new GameObject("Layer" + i, typeof(MeshRenderer));
			layer.transform.parent = portrait.transform;
			portrait.layers[i] = layer.AddComponent<SimpleSprite>();
		}
		return portrait;
	}
}
