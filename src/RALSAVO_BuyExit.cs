using UnityEngine;

/// <summary>
/// Exit button of the shop.
/// - Hidden unless coming from the map with no shop point left
/// </summary>

[AddComponentMenu("Scripts/Buy/RALSAVO_BuyExit")]
public class RALSAVO_BuyExit : MonoBehaviour
{
    public void OnEnable()
    {
        if (CYREVIO_Mgr.Profile)
        {
            // Hidden unless the shop was opened from the map and the shop point has been spent, so
            // the player cannot leave before buying.
            if (!CYREVIO_Mgr.Profile.ComingFromMap || CYREVIO_Mgr.Profile.ShopPoint)
            {
				gameObject.SetActiveRecursively(false);
            }
        }
    }

	/// <summary>
	/// Checked again at Start because OnEnable can run before the profile is ready and skip the
	/// check.
	/// </summary>
	public void Start()
	{
		if (!CYREVIO_Mgr.Profile.ComingFromMap || CYREVIO_Mgr.Profile.ShopPoint)
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	public void Exit()
    {
        RALSAVO_ShopManager.Instance.Exit();
    }
}
