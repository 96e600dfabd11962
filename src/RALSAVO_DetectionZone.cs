/*
 * Keeps count of how many detection zones each shadow is standing in. When a shadow enters the
 * sphere trigger, it is added to a local list and its DetectionCount goes up. When it leaves, it
 * is removed and the count goes down. On disable, every shadow still listed has its count lowered
 * once per entry, so counts stay balanced when the zone switches off.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[AddComponentMenu("Scripts/Interactions/RALSAVO_DetectionZone")]
public class RALSAVO_DetectionZone : MonoBehaviour
{

    #region Variables

    private List<RALSAVO_BasicShadow> _shadowsList;

    #endregion

    #region Unit Methods

    private void Awake()
    {
        _shadowsList = new List<RALSAVO_BasicShadow>();
    }

    private void OnTriggerEnter(Collider other_)
    {
        RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
        if (shadow)
        {
            _shadowsList.Add(shadow);
            ++shadow.DetectionCount;
        }
    }

    private void OnTriggerExit(Collider other_)
    {
        RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
        if (shadow)
        {
            _shadowsList.Remove(shadow);
            --shadow.DetectionCount;
        }
    }

    private void OnDisable()
    {
        // Shadows destroyed while inside compare equal to null in Unity. They are dropped first so
        // the loop never touches them.
        _shadowsList.RemoveAll(isNull);
        foreach (RALSAVO_BasicShadow shadow in _shadowsList)
        {
            --shadow.DetectionCount;
        }
        _shadowsList.Clear();
    }

    #endregion

    #region Extended Methods

    private static bool isNull(MonoBehaviour p)
    {
        return null == p;
    }

    #endregion
}
