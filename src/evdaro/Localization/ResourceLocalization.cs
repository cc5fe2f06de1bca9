/*
 * Looks up localized strings in .resx resources through a ResourceManager, using one culture for
 * UI text and another for printouts. The cultures are fixed at construction, and choosing a
 * specific UI language also changes the thread's UI culture. Each lookup passes the resource text
 * and arguments to Localization.ParseString. Any failure is turned into a "... NOT FOUND" text
 * instead of being thrown.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace evdaro.Localization
{
    /// <summary>
    /// Class for Localization through Ressources
    /// </summary>
    public class ResourceLocalization : Localization
    {
        private ResourceManager resourceManager;
        CultureInfo languageUI;
        CultureInfo languagePrintOUts;

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="fullyQualifiedName"></param>
        public ResourceLocalization(string fullyQualifiedName)
        {
            // GetCallingAssembly makes the resources come from the assembly that calls this
            // constructor, not from this library.
            resourceManager = new ResourceManager(fullyQualifiedName, Assembly.GetCallingAssembly());
            this.languageUI = Thread.CurrentThread.CurrentUICulture;
            // Both cultures are captured now; later changes to the thread culture do not affect
            // lookups.
            this.languagePrintOUts = Thread.CurrentThread.CurrentUICulture;
        }

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="fullyQualifiedName">Path of resource</param>
        /// <param name="gui">Language of UI</param>
        /// <param name="list">Language of Printouts </param>
        public ResourceLocalization(string fullyQualifiedName, enumLanguage gui, enumLanguage list)
        {
            resourceManager = new ResourceManager(fullyQualifiedName, Assembly.GetCallingAssembly());
            switch (gui)
            {
                // Choosing a specific UI language also switches the current thread's UI culture,
                // which affects other culture-dependent code on that thread. Example: German gives
                // de-DE, French gives fr-CH.
                case enumLanguage.English: this.languageUI = CultureInfo.GetCultureInfo("en-GB"); Thread.CurrentThread.CurrentUICulture = this.languageUI; break;
                case enumLanguage.German: this.languageUI = CultureInfo.GetCultureInfo("de-DE"); Thread.CurrentThread.CurrentUICulture = this.languageUI; break;
                case enumLanguage.Russian: this.languageUI = CultureInfo.GetCultureInfo("ru-RU"); Thread.CurrentThread.CurrentUICulture = this.languageUI; break;
                case enumLanguage.Norwegian: this.languageUI = CultureInfo.GetCultureInfo("nb-NO"); Thread.CurrentThread.CurrentUICulture = this.languageUI; break;
                case enumLanguage.Italian: this.languageUI = CultureInfo.GetCultureInfo("it-IT"); Thread.CurrentThread.CurrentUICulture = this.languageUI; break;
                case enumLanguage.Spanish: this.languageUI = CultureInfo.GetCultureInfo("es-ES"); Thread.CurrentThread.CurrentUICulture = this.languageUI; break;
                case enumLanguage.French: this.languageUI = CultureInfo.GetCultureInfo("fr-CH"); Thread.CurrentThread.CurrentUICulture = this.languageUI; break;
                // DefaultWindows keeps the current culture and leaves the thread unchanged.
                case enumLanguage.DefaultWindows: this.languageUI = Thread.CurrentThread.CurrentUICulture; break;
                // Only a value outside the enum reaches here, and it throws NotSupportedException.
                default: throw new NotSupportedException();

            }
            // Unlike the UI switch, this one has no default. A value outside the enum leaves the
            // print culture null, and ResourceManager then uses the thread's current UI culture.
            switch (list)
            {
                case enumLanguage.English: this.languagePrintOUts = CultureInfo.GetCultureInfo("en-GB"); break;
                case enumLanguage.German: this.languagePrintOUts = CultureInfo.GetCultureInfo("de-DE"); break;
                case enumLanguage.Russian: this.languagePrintOUts = CultureInfo.GetCultureInfo("ru-RU"); break;
                case enumLanguage.Norwegian: this.languagePrintOUts = CultureInfo.GetCultureInfo("nb-NO"); break;
                case enumLanguage.Italian: this.languagePrintOUts = CultureInfo.GetCultureInfo("it-IT"); break;
                case enumLanguage.Spanish: this.languagePrintOUts = CultureInfo.GetCultureInfo("es-ES"); break;
                case enumLanguage.French: this.languagePrintOUts = CultureInfo.GetCultureInfo("fr-CH"); break;
                case enumLanguage.DefaultWindows: this.languagePrintOUts = Thread.CurrentThread.CurrentUICulture; break;

            }

        }

        /// <summary>Returns string</summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="arr">parse parameter array</param>
        /// <returns>string oder LNGXX</returns>
        public override string GetString(string name, params object[] arr)
        {
            try
            {
                // ResourceManager.GetString falls back through parent cultures to the neutral
                // resources. A missing resource file, or any exception from ParseString, ends in
                // the catch.
                return Localization.ParseString(resourceManager.GetString(name, languageUI), arr);
            }
            catch (Exception)
            {
                return "UI-String " + name + " NOT FOUND";
            }
        }

        /// <summary>Returns string</summary>
        /// <param name="name">Name to find Localization</param>
        /// <param name="arr">parse parameter array</param>
        /// <returns>string oder LNGXX</returns>
        public override string GetStringPrintOuts(string name, params object[] arr)
        {
            try
            {
                return Localization.ParseString(resourceManager.GetString(name, languagePrintOUts), arr);
            }
            catch (Exception)
            {
                // Printout failures are prefixed "POS-String" and UI failures "UI-String", so the
                // two kinds can be told apart.
                return "POS-String " + name + " NOT FOUND";
            }

        }
    }
}
