/*
 * Blocks its grid tile until its armor runs out. Start marks the tile Busy. AddPhysicalDamage
 * subtracts damage, and when armor drops to 0 or below it destroys the object and frees the tile.
 */
using UnityEngine;

[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_Obstacle")]
public class RALSAVO_Obstacle : MonoBehaviour 
{
	[SerializeField] private 	int			_armorPoints	= 50;
	
	public void Start() 
	{
		int x = 0;
		int y = 0;
		
		RALSAVO_GridController.Instance.GetGridPositionX4(transform.position, out x, out y);
		RALSAVO_GridController.Instance.SetTileStateX4(x, y, TileState.Busy);
	}
	
	public	virtual void AddPhysicalDamage(int damage_)
	{			
			// Hits after the armor is spent do nothing, so the tile is freed only once.
			if(_armorPoints > 0)
			{
				_armorPoints -= damage_;
				
				if(_armorPoints <= 0)
				{
					// Destroy is deferred to the end of the frame, so the transform below can
					// still be read for the tile lookup.
					Destroy(gameObject);
					
					int x = 0;
					int y = 0;
					
					RALSAVO_GridController.Instance.GetGridPositionX4(transform.position, out x, out y);
					RALSAVO_GridController.Instance.SetTileStateX4(x, y, TileState.Free);
				}
			}
	}
}
