/*
 * Builds string localizers from .NET resource files through one shared factory. The factory is
 * created lazily with default localization options and a logger factory that discards all output.
 */
using System;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging.Abstractions;

namespace HQ.Localization;

public static class LocalizerMgr {
    private static ResourceManagerStringLocalizerFactory? sRMSLFactory = null;

    private static void CreateStringFactory() {
        if (sRMSLFactory != null)
            return;

        var lFactory = new NullLoggerFactory();

        LocalizationOptions lOptions = new();
        sRMSLFactory = new (Options.Create(lOptions), lFactory);
    }

    /// <summary>
    /// Creates the factory on first access. After that, every localizer comes from the same
    /// instance.
    /// </summary>
    private static ResourceManagerStringLocalizerFactory StringFactory {
        get {
            if (sRMSLFactory == null)
                CreateStringFactory();
            return sRMSLFactory!;
        }
    }

    public static IStringLocalizer GetStringLocalizer<T>() {
        
        StringLocalizer<T> lLocalizer = new (StringFactory);

        return lLocalizer;
    }

    /// <summary>
    /// Keyed on the runtime type, so a derived form looks up its own resources, not those of its
    /// base class.
    /// </summary>
    public static IStringLocalizer GetStringLocalizer(System.Windows.Forms.Form inForm) {

        Type lType = inForm.GetType();

        IStringLocalizer lLocalizer = StringFactory.Create(lType);

        return lLocalizer;
    }

    /// <summary>
    /// Builds a new localizer for each lookup. A missing ID returns the ID itself, which is the
    /// resource localizer's default behaviour.
    /// </summary>
    public static string GetString(System.Windows.Forms.Form inForm, string inID) {
        return GetStringLocalizer(inForm)[inID];
    }
}
