/*
 * Fills the level-info dialog's icon, title and description for a given level mode, choosing one
 * sprite name and one pair of localized text keys per mode. Count and Target share the score
 * content. Any mode not tested here leaves the dialog as it was.
 */
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;

public class InfoLevelDialog : Dialog
{

    [SerializeField]
    private tk2dSprite Icon;
    [SerializeField]
    private LocalizedTextMesh Description;
    [SerializeField]
    private LocalizedTextMesh Title;

    public void InitLevelMode( LevelController.ModeType LevelMode)
    {
        // Each branch sets the icon first, then looks up both strings in LanguageManager by key
        // and pushes them into the text meshes.
        if (LevelMode.Equals(LevelController.ModeType.OrderByCount))
        {
            Icon.SetSprite("orders_icon");
            Description.ChangeText(LanguageManager.Instance.GetTextValue("DialogInfoLevel.Desc.Orders"));
            Title.ChangeText(LanguageManager.Instance.GetTextValue("DialogInfoLevel.Title.Orders"));
        }
        else if (LevelMode.Equals(LevelController.ModeType.Count) || LevelMode.Equals(LevelController.ModeType.Target))
        {
            Icon.SetSprite("score_icon");
            Description.ChangeText(LanguageManager.Instance.GetTextValue("DialogInfoLevel.Desc.Score"));
            Title.ChangeText(LanguageManager.Instance.GetTextValue("DialogInfoLevel.Title.Score"));
        }
        else if(LevelMode.Equals(LevelController.ModeType.LivesByCount))
        {
            Icon.SetSprite("xxx_icon");
            Description.ChangeText(LanguageManager.Instance.GetTextValue("DialogInfoLevel.Desc.NoWaste"));
            Title.ChangeText(LanguageManager.Instance.GetTextValue("DialogInfoLevel.Title.NoWaste"));
        }
    }
}
