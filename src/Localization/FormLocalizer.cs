/*
 * Extension methods that give a form a string localizer and cache it in the form's Tag, so later
 * calls reuse it.
 */
using Microsoft.Extensions.Localization;

namespace HQ.Localization;

public static class FormLocalizer {
    /// <summary>
    /// Uses the localizer cached in Tag when there is one. Otherwise it asks LocalizerMgr for a new
    /// localizer on every call and does not cache it.
    /// </summary>
    public static string Localizer(this System.Windows.Forms.Form form, string inID) {
        if (form.Tag is IStringLocalizer lLocalizer)
            return lLocalizer[inID];

        return LocalizerMgr.GetString(form, inID);
    }

    /// <summary>
    /// Returns the cached localizer, or creates one keyed on T and stores it in Tag, replacing
    /// whatever Tag held before.
    /// </summary>
    public static IStringLocalizer SetupLocalizerForForm<T>(this System.Windows.Forms.Form inForm) {
        if (inForm.Tag is IStringLocalizer lLocalizer)
            return lLocalizer;

        lLocalizer = (LocalizerMgr.GetStringLocalizer<T>());
        inForm.Tag = lLocalizer;
        return lLocalizer;
    }

    /// <summary>
    /// Works like the generic version but keys the localizer on the form's runtime type.
    /// </summary>
    public static IStringLocalizer SetupFormLocalizer(this System.Windows.Forms.Form inForm) {
        if (inForm.Tag is IStringLocalizer lLocalizer)
            return lLocalizer;

        lLocalizer = (LocalizerMgr.GetStringLocalizer(inForm));
        inForm.Tag = lLocalizer;
        return lLocalizer;
    }
}
