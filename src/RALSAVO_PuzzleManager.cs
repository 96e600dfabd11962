using UnityEngine;
using System.Collections;

/// <summary>
/// Manager specifically for the Stained Glass Puzzle minigame.  This will handle organizing pieces into their respective spots,
/// starting/restarting the puzzle, and exiting back to the map.
/// </summary>

[AddComponentMenu("Scripts/Manager/RALSAVO_PuzzleManager")]
public class RALSAVO_PuzzleManager : MonoBehaviour
{
		#region Singleton

		private static RALSAVO_PuzzleManager _instance = null;

		public static RALSAVO_PuzzleManager Instance
		{
			get { return _instance; }
		}

		#endregion

		[SerializeField] private UIScrollList _list = null;
		[SerializeField] private GameObject _gameManagersPrefab = null;
		/// <summary>
		/// Indexed by piece number minus one; holds the list slot that piece currently sits in. The
		/// puzzle is solved when every entry equals its own index.
		/// </summary>
		private int[] _positions;

		#region Unity

		private void Awake()
		{
			// Set before anything else so pieces can reach the manager through Instance as soon as
			// the scene starts.
			_instance = this;

			// Launching this scene directly has no managers loaded yet, so the prefab is created
			// only when no CYREVIO_Mgr exists.
			if (FindObjectOfType(typeof(CYREVIO_Mgr)) == null)
			{
				Instantiate(_gameManagersPrefab, new Vector3(0f, 0f, 1f), Quaternion.identity);
			}
		}

		public void Start()
		{
			StartCoroutine(CYREVIO_Mgr.Game.CameraFadeIn());

			CYREVIO_Mgr.Cursor.showCursor = true;

			// Nums must run from 1 to the number of items, each used once, or this indexing throws
			// or leaves slots unset.
			_positions = new int[_list.sceneItems.Length];

			for (int i = 0; i < _list.sceneItems.Length; i++)
			{
				// Example: if the item in slot 0 has Num 3, then _positions[2] = 0.
				_positions[_list.sceneItems[i].GetComponent<RALSAVO_PuzzlePicture>().Num - 1] = i;
			}

			// Input stays locked for three seconds while the camera fades in, so no piece can be
			// dragged during the fade.
			UIManager.instance.LockInput();

			StartCoroutine(UnlockCoroutine());
		}

		#endregion

		/// <summary>
		/// Unlocks the input after a short delay
		/// </summary>
		protected IEnumerator UnlockCoroutine()
		{
			yield return new WaitForSeconds(3f);

			UIManager.instance.UnlockInput();
		}

		/// <summary>
		/// Plays the movie of the current level, then goes back to the map or reloads the puzzle
		/// </summary>
		protected IEnumerator ExitCoroutine()
		{
			UIManager.instance.LockInput();

			yield return new WaitForSeconds(1f);

			// Levels 1 and 2 have their own movie; every other level number plays the third one.
			switch (CYREVIO_Mgr.Profile.CurrentLevelNum)
			{
				case 1:
					yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Souvenir_Univers01_Blocked", false, false, true));
					break;
				case 2:
					yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Souvenir_Univers02_Blocked", false, false, true));
					break;
				default:
					yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Souvenir_Univers03_Blocked", false, false, true));
					break;
			}

			CYREVIO_Mgr.Cursor.showCursor = false;
			yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut());

			// Returns to the map only when the puzzle was entered from the map; otherwise the same
			// scene reloads and the puzzle restarts.
			if (CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap)
			{
				Application.LoadLevel("Map");
			}
			else
			{
				Application.LoadLevel(Application.loadedLevelName);
			}
		}

		/// <summary>
		/// Updates the position of the picture 
		/// </summary>
		public void Swap(RALSAVO_PuzzlePicture picture1_, RALSAVO_PuzzlePicture picture2_)
		{
			// Swaps the recorded slots of the two pieces to match the positions just exchanged on
			// screen, then tests for a win.
			var temp = _positions[picture1_.Num - 1];

			_positions[(picture1_.Num - 1)] = _positions[(picture2_.Num - 1)];
			_positions[(picture2_.Num - 1)] = temp;

			CheckWin();
		}

		/// <summary>
		/// Determines whether the order of the pictures is correct for a victory.
		/// </summary>
		private void CheckWin()
		{
			// Stops at the first piece that is not in its own slot; the level is marked won only
			// when all of them are.
			for (int i = 0; i < _positions.Length; i++)
			{
				if (_positions[i] != i)
				{
					return;
				}
			}

			CYREVIO_Mgr.Profile.SetLevelState(CYREVIO_Mgr.Profile.CurrentLevelType, CYREVIO_Mgr.Profile.CurrentLevelNum, LevelState.JustWon);
			StartCoroutine(ExitCoroutine());
		}
}
