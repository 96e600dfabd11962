using UnityEngine;

/// <summary>
/// One dialogue placed in a scene; CYREVIO_DialogueController finds it by its object's name and
/// plays its entries in order.
/// </summary>
public class CYREVIO_DialogueInstance : MonoBehaviour {
	public DialogueEntry[] entries;
}
