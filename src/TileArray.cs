/*
 * Serializable wrapper around a TileState array, read and written by index through the indexer.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Scripts/Managers/RALSAVO_GridController")]
public class TileArray
{
	 public TileState[] _tiles;

	 public TileState this[int index] 
	{
		get {return _tiles[index]; }
		set { _tiles[index] = value; }
	}

	public
	TileArray ()
	{
	}
}
