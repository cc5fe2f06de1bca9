/*
 * Both classes look up text in the same Strings resource manager. AppLocalization supplies that
 * manager to the base localization class and offers a static lookup that also passes parameters.
 * LocalizationKeyExtension resolves its key when XAML asks for the value.
 */
using QuariRex.Localization;
using evdaro.Localization;
using System;
using System.Windows.Markup;

internal class AppLocalization : evdaro.Localization.WpfLocalization
{
    public override System.Resources.ResourceManager GetResourceManager()
    {
        return Strings.ResourceManager;
    }

    public static string GetLocalizedText(string key, params string[] parameters)
    {
        return evdaro.Localization.WpfLocalization.GetText(
            Strings.ResourceManager, key, parameters);
    }
}

internal class LocalizationKeyExtension : evdaro.Localization.WpfLocalizationExtension
{
    public LocalizationKeyExtension(string key) : base(key) { }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return evdaro.Localization.WpfLocalization.GetText(Strings.ResourceManager, LocalizationKey);
    }
}
