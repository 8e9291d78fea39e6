using UnityEngine;

/// <summary>
/// Add LocalizeSelf.cs and fill localeStr field in inspector with a localization key; the label shows its localized text on start.
/// </summary>
public class LocalizeSelf : MonoBehaviour
{
    public SpriteText lbl;
    public string localeStr;
    /// <summary>
    /// Runs once on start, so changing the locale afterwards does not update the label.
    /// </summary>
    void Start()
    {
        lbl.Text = localeStr.Localize();
    }
}
