/*
 * Hides a link object between companion levels according to the profile level, checked each time
 * the object is enabled. RALSAVO_BuyCompanion adds this script and sets its companion, level and
 * Equal flag.
 */
using UnityEngine;

/// <summary>
/// Link arrow between companion levels in the shop.
/// - Hides itself when the companion level doesn't reach the linked level
/// </summary>

[AddComponentMenu("Scripts/Buy/RALSAVO_BuyCompanionArrow")]
public class RALSAVO_BuyCompanionArrow : MonoBehaviour
{
	private TypeOfCompanion _companion = new TypeOfCompanion();
	private int _lvl;
	private bool _equal; 
	
	public TypeOfCompanion Companion
    {
        get
        {
            return _companion;
        }

        set
        {
            _companion = value;
        }
    }

    public int Level
    {
        get
        {
            return _lvl;
        }

        set
        {
            _lvl = value;
        }
    }

    public bool Equal
    {
        get
        {
            return _equal;
        }

        set
        {
            _equal = value;
        }
    }

	public void OnEnable()
	{
		if (CYREVIO_Mgr.Profile != null)
		{
			int lvl = CYREVIO_Mgr.Profile.CompanionsLvl[(int)_companion];
			
			if (null != CYREVIO_Mgr.Profile)
			{
				// The link is hidden below its level, and with Equal it is also hidden above it.
				// For level 2, profile 3 keeps a non-Equal link and hides an Equal one, while
				// profile 1 hides both.
				if (lvl < _lvl || (_equal && lvl > _lvl))
				{
					gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
}
