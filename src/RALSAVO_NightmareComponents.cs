/// <summary>
/// Holds one menu entry's button, info text and medal button.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Scripts/Menus/RALSAVO_NightmareMenu")]
public class RALSAVO_NightmareComponents
{
    public UIButton _button;
    public SpriteText _infos;
    public UIButton _medal;
}
