using UnityEngine;

/// <summary>
/// Resets the shop slider each time it is enabled.
/// </summary>

[AddComponentMenu("Scripts/Buy/RALSAVO_BuySlider")]
public class RALSAVO_BuySlider : MonoBehaviour
{
    public void OnEnable()
    {
        // Each time the shop opens, the slider starts back at its first position.
        GetComponent<UISlider>().Value = 0f;
    }
}
