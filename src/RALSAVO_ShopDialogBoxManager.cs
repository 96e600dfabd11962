/*
 * Adds an optional picture to the shop dialog box. The plain call hides the picture and puts the
 * text back at y 0. The picture call first makes that plain call with the big size, then lowers
 * the text and shows the picture in the named toggle state at the given scale.
 */
using UnityEngine;

/// <summary>
/// Dialog box manager for the shop, able to show a picture with the text
/// </summary>

[AddComponentMenu("Scripts/Shop/RALSAVO_ShopDialogBoxManager")]
public class RALSAVO_ShopDialogBoxManager : CYREVIO_DialogBoxManager
{
    [SerializeField]
    private UIStateToggleBtn _picture = null;
    [SerializeField]
    private float _textYOffsetWhenPicture = -50f;

    public void ShowDialogBox(CYREVIO_DialogBoxManager.DBType type_, string text_, string picture_, float scale_, EZValueChangedDelegate okFunc_, EZValueChangedDelegate nokFunc_)
    {
        // This must come first, since the override hides the picture and resets the text position
        // that the lines below set.
        ShowDialogBox(type_, CYREVIO_DialogBoxManager.DBSize.Big, text_, okFunc_, nokFunc_);

        Vector3 pos = _spriteText.transform.localPosition;
        pos.y = _textYOffsetWhenPicture;
        _spriteText.transform.localPosition = pos;

        _picture.Hide(false);
        _picture.SetToggleState(picture_);
        _picture.transform.localScale = new Vector3(scale_, scale_, 1f);
    }

    public override void ShowDialogBox(DBType type_, DBSize size_, string text_, EZValueChangedDelegate okFunc_, EZValueChangedDelegate nokFunc_)
    {
        // Undoes what the picture overload changed, so a later plain dialog shows no picture and
        // keeps its text at y 0.
        _picture.Hide(true);
        Vector3 pos = _spriteText.transform.localPosition;
        pos.y = 0f;
        _spriteText.transform.localPosition = pos;
        base.ShowDialogBox(type_, size_, text_, okFunc_, nokFunc_);
    }
}
