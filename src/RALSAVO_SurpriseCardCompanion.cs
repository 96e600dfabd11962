using System;
using UnityEngine;

[AddComponentMenu("Scripts/LevelBonus/SurpriseCards/Companion")]
public class RALSAVO_SurpriseCardCompanion : RALSAVO_SurpriseCard
{
    public TypeOfCompanion Type { get { return _type; } }
    public int Level { get { return _level; } }

    [SerializeField]
    private TypeOfCompanion _type;

    [SerializeField]
    private int _level = 1;

    void Start ()
    {
        // Arriving from the map with a loaded profile, the whole card object is destroyed when the
        // profile's level for this companion type is below 1.
        if(CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap && CYREVIO_Mgr.Profile.CompanionsLvl[(int)_type] < 1)
        {
            Destroy(this.gameObject);
        }
    }
    public override void ActivateCard ()
    {
        base.ActivateCard();
        // After the base activation, this card's type and level are passed on, then the surprise
        // bonus is locked.
        RALSAVO_ModeSelector.Instance.SetLay (_type, _level, false);
        (RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusSurprise).Locked = true;
    }
}
