/// <summary>
/// Lets a label localize itself: label.LocalizeLabel(key) forwards to C4Localization.
/// </summary>
public static class UILabelExtensionMethods
{
    public static void LocalizeLabel(this UILabel label, string key, params string[] list)
    {
        C4Localization.LocalizeLabel(label, key, list);
    }

    public static void LocalizeLabelwithPrefix(this UILabel label, string key, string prefix, string suffix = "", params string[] list)
    {
        C4Localization.LocalizeLabelwithPrefix(label, key, prefix, suffix, list);
    }
}
