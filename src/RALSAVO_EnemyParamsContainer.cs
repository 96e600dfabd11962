using UnityEngine;


/// <summary>
/// Stocke les paramètres des ombres à utiliser pour une vague spécifique.
/// </summary>
public class RALSAVO_EnemyParamsContainer : MonoBehaviour
{
    /// <summary>
    /// Enemy settings for this container's wave. Params returns this same array.
    /// </summary>
    public RALSAVO_EnemyParameters[] _tabParameters;

    //Accessors
    public RALSAVO_EnemyParameters[] Params { get { return _tabParameters; } }
}
