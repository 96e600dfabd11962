/*
 * Marks a point in the world, with an Inspector-set radius, where fog can be opened; FogOvercast
 * records whether fog currently covers it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interactions/RALSAVO_FogHole")]
public class RALSAVO_FogHole : MonoBehaviour, RALSAVO_IFogInteractor
{
    #region Variables

    [SerializeField]
    private float _radius;

    #endregion

    #region Interface Methods

    public bool FogOvercast { get; set; }   // true if the fog currently covers it

    public Vector3 Position
    {
        get { return transform.position; }
    }

    public float Range
    {
        get { return _radius; }
    }

    #endregion
}
