// Stand-in for the PreciseLocale plug-in (the device's language, region and currency), answered
// from .NET's CultureInfo.CurrentCulture and its RegionInfo.
using System;
using System.Globalization;

public static class PreciseLocale
{
    /// <summary>
    /// Two-letter ISO 639-1 language code of the current culture, e.g. "en".
    /// </summary>
    public static string GetLanguage()
    {
        return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }

    /// <summary>
    /// Two-letter ISO 3166 region code of the current culture, e.g. "US"; empty when the
    /// culture names no region (the invariant culture).
    /// </summary>
    public static string GetRegion()
    {
        RegionInfo region = CurrentRegion();
        return region != null ? region.TwoLetterISORegionName : string.Empty;
    }

    /// <summary>
    /// Currency symbol of the current culture's region, e.g. "$".
    /// </summary>
    public static string GetCurrencySymbol()
    {
        RegionInfo region = CurrentRegion();
        return region != null ? region.CurrencySymbol : CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
    }

    /// <summary>
    /// Region of the current culture (a neutral culture stands for its most usual specific one,
    /// "en" for "en-US"); null for the invariant culture.
    /// </summary>
    private static RegionInfo CurrentRegion()
    {
        try
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (culture.IsNeutralCulture)
            {
                culture = CultureInfo.CreateSpecificCulture(culture.Name);
            }
            if (string.IsNullOrEmpty(culture.Name))
            {
                return null;
            }
            return new RegionInfo(culture.Name);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }
}
