/*
 * Raises the InvisibilityCount of each shadow inside this sphere trigger and lowers it when the
 * shadow leaves. Shadows are tracked in a list, so that on disable each live one still listed
 * loses one count per entry and the list is emptied.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Interactions/RALSAVO_InvisibilityZone")]
[RequireComponent(typeof(SphereCollider))]
public class RALSAVO_InvisibilityZone : MonoBehaviour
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
                ++shadow.InvisibilityCount;
        }
    }

    private void OnTriggerExit(Collider other_)
    {
        RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
        if (shadow)
        {
                _shadowsList.Remove(shadow);
                --shadow.InvisibilityCount;
        }
    }

    private void OnDisable()
    {
        // Shadows destroyed while inside read as null to Unity. They are removed before the loop
        // dereferences them.
        _shadowsList.RemoveAll(isNull);
        foreach (RALSAVO_BasicShadow shadow in _shadowsList)
        {
            --shadow.InvisibilityCount;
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
