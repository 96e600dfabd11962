/*
 * A trigger zone parented under a sonar companion that boosts companions inside it. Each entering
 * companion is counted into the SonarBoost slot indexed by the sonar's current Level, and leaving
 * takes that count back; every change is followed by UpdateSonarBoost. Companions inside are kept
 * in a list exposed as ProximityList. On disable, every live listed companion loses its boost and
 * the list is cleared. Companion components are looked up on the parent of the collider that was
 * hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class RALSAVO_InvincibilityZone : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private LayerMask _layerMask;

    private GameObject _sonarRef;
    private RALSAVO_Sonar _sonar;
    private List<RALSAVO_BasicCompanion> _companionsList = new List<RALSAVO_BasicCompanion>();
    #endregion

    #region Properties

    public List<RALSAVO_BasicCompanion> ProximityList
    {
        get { return _companionsList; }
    }

    #endregion

    #region Unit Methods

    private void Awake()
    {
        // The parent must carry the RALSAVO_Sonar whose level sets the boost.
        _sonarRef = transform.parent.gameObject;
        _sonar = _sonarRef.GetComponent<RALSAVO_Sonar>();
    }

    private void OnTriggerEnter(Collider other_)
    {
        // get companion
        RALSAVO_BasicCompanion companion = other_.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
        // check companion validity
        if (companion == null)
            return;
        // The boost is applied before the Add, so the Contains check inside AddBoostToCompanion
        // sees only earlier entries of this companion.
        AddBoostToCompanion(companion);
        _companionsList.Add(companion);
    }

    private void OnTriggerExit(Collider other_)
    {
        // get companion
        RALSAVO_BasicCompanion companion = other_.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
        // check companion validity
        if (companion == null)
            return;
        RemoveBoostFromCompanion(companion);
        _companionsList.Remove(companion);
    }

    private void CheckProximity()
    {
        // The zone's world X scale serves as the sphere radius.
        Collider[] c = Physics.OverlapSphere(transform.position, transform.lossyScale.x, _layerMask);

        foreach (Collider col in c)
        {
            RALSAVO_BasicCompanion comp = col.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
            // Skips the sonar that owns this zone, so it never boosts itself.
            if (comp.gameObject == _sonarRef)
                continue;
            AddBoostToCompanion(comp);
            _companionsList.Add(comp);
        }
    }

    private void OnDisable()
    {

        _companionsList.RemoveAll(isNull);
        foreach (RALSAVO_BasicCompanion comp in _companionsList)
        {
            RemoveBoostFromCompanion(comp);
        }
        _companionsList.Clear();
    }

    #endregion

    #region Extended Methods

    private static bool isNull(MonoBehaviour p)
    {
        return null == p;
    }

    private void AddBoostToCompanion(RALSAVO_BasicCompanion comp_)
    {
        // For a companion already listed, one count is first taken back from the slot below the
        // current level. Example: at Level 2, SonarBoost[1] drops by 1 and SonarBoost[2] then
        // rises by 1. At Level 0, Mathf.Max clamps the index to 0, so the same slot is decremented
        // and then raised.
        if (_companionsList.Contains(comp_))
        {
            comp_.SonarBoost[Mathf.Max(0, _sonar.Level - 1)] -= 1;
        }
        // A negative slot is reset to 1 rather than incremented, so earlier over-removals don't
        // cancel this entry.
        if (comp_.SonarBoost[_sonar.Level] < 0)
        {
            comp_.SonarBoost[_sonar.Level] = 1;
        }
        else
        {
            comp_.SonarBoost[_sonar.Level] += 1;
        }
        comp_.UpdateSonarBoost();
    }

    private void RemoveBoostFromCompanion(RALSAVO_BasicCompanion comp_)
    {
        // Slots never go below zero: a slot at 0 or less is set to 0 instead of being decremented.
        if (comp_.SonarBoost[_sonar.Level] <= 0)
        {
            comp_.SonarBoost[_sonar.Level] = 0;
        }
        else
        {
            comp_.SonarBoost[_sonar.Level] -= 1;
        }
        comp_.UpdateSonarBoost();
    }

    #endregion
}
