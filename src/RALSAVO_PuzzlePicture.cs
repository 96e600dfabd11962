using UnityEngine;

/// <summary>
/// A piece of the Stained Glass Puzzle that can be dragged onto another piece to swap them.
/// </summary>

[AddComponentMenu("Scripts/Manager/RALSAVO_PuzzlePicture")]
public class RALSAVO_PuzzlePicture : MonoBehaviour
{
		[SerializeField] private int _num = 0;
		private Vector3 _dragOrigin;

		public Vector3 DragOrigin
		{
			get { return _dragOrigin; }
		}

		public int Num
		{
			get { return _num; }
		}

		public void OnEZDragDrop(EZDragDropParams parms)
		{
			if (parms.evt == EZDragDropEvent.Begin)
			{
				// Remember where the drag began so the piece dropped on can be moved into the spot
				// this piece came from.
				_dragOrigin = transform.position;
			}

			// This runs on the piece being dropped onto; a drop back onto the dragged piece itself
			// is ignored.
			if (parms.evt == EZDragDropEvent.Dropped && parms.dragObj.gameObject != gameObject)
			{
				// Marking the drop as handled keeps the dragged piece where it is placed here
				// instead of letting it return.
				parms.dragObj.DropHandled = true;
				parms.dragObj.transform.position = transform.position;

				RALSAVO_PuzzlePicture other = parms.dragObj.gameObject.GetComponent<RALSAVO_PuzzlePicture>();
				transform.position = other.DragOrigin;

				RALSAVO_PuzzleManager.Instance.Swap(this, other);
			}
		}
}
