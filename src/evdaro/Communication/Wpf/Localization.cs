/*
 * Keeps the list of selectable languages and reads localized text through the Strings resource
 * manager. ChangeLanguage sets the current thread's culture and UI culture and Strings.Culture,
 * then assigns LocalizedStrings so that its setter raises PropertyChanged for bindings that read
 * the shared Strings instance. Lookups by name or culture fall back to the first list entry, which
 * is built from the UI culture current at construction. Text lookups swallow resource exceptions
 * and return a dic string for missing keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Management;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel.Design;
using System.Globalization;
using System.Resources;
using System.Net.Sockets;
using System.ComponentModel.Design.Serialization;

namespace evdaro.Communication.Wpf
{
    public partial class Localization : INotifyPropertyChanged
    {
        public List<Language> Languages { get; set; }

        /// <summary>
        /// Index 0 takes the UI culture name of the constructing thread, so its value depends on
        /// when this runs; both lookups below return that entry when nothing matches.
        /// </summary>
        public Localization()
        {
            // Initializes our languages
            Languages = new List<Language>()
            {
                new Language() {FriendlyName = dic["040d7faa_0"], Name = Thread.CurrentThread.CurrentUICulture.Name},
                new Language() {FriendlyName = dic["040d7fb2_0"], Name = "en-US"},
                new Language() {FriendlyName = dic["040d7fb9_0"], Name = "ar-LB"}
            };
        }

        public Language GetLanguageByName(string name)
        {
            // Matches case-insensitively by lower-casing both sides, so "EN-us" finds "en-US";
            // with duplicate names the first entry wins, and a null name throws here.
            Language language = Languages.FirstOrDefault(x => x.Name.ToLower() == name.ToLower());

            if (language != null)
            {
                return language;
            }
            // Falls back to index 0, the entry built from the UI culture at construction; an empty
            // list makes this index throw ArgumentOutOfRangeException.
            return Languages[0];		// Default return is Invariant

        }

        public Language GetLanguageByCulture(CultureInfo ci)
        {
            // Same matching as GetLanguageByName but on the culture's Name; a null CultureInfo
            // throws.
            Language language = Languages.FirstOrDefault(x => x.Name.ToLower() == ci.Name.ToLower());

            if (language != null)
            {
                return language;
            }
            return Languages[0];		// Default return is Invariant
        }

        public Language InvariantLanguage
        {
            get
            {
                return Languages[0];
            }
        }

        /// <summary>
        /// One instance shared by every Localization object; the LocalizedStrings getter always
        /// returns it.
        /// </summary>
        static Strings strings = new Strings();
        public Strings LocalizedStrings
        {
            get { return strings; }
            set
            {
                // The assigned value is not stored; assigning only raises PropertyChanged with the
                // name from dic, so bindings re-read the shared instance after the culture has
                // changed.
                OnNotifyChanged(dic["040d7fb5_0"]);
            }
        }

        public static string GetText(ResourceManager resourceManager, string key)
        {
            // Attempts to get a result from the resources
            string result = dic["040d7fc1_0"];

            // If GetString throws, result keeps its initial dic value, while a null result,
            // meaning the key was not found, is replaced below by a different dic string.
            try
            {
                result = resourceManager.GetString(key);
            }
            catch (Exception)
            {
            }

            if (result == null)
            {
                return dic["040d7fc2_0"];
            }

            return result;
        }

        public static string GetText(string resourceKey)
        {
            // Uses the Strings resource manager, so the culture last set by ChangeLanguage decides
            // which resources are read.
            return GetText(Strings.ResourceManager, resourceKey);
        }

        /// <summary>
        /// Our event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        void OnNotifyChanged(string name)
        {
            //  check event and attempt to trigger
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Sets the culture of the localization service and language of the application based on the
        /// culture.
        /// </summary>
        internal void ChangeLanguage(Language language)
        {
            // Creates a CultureInfo object that actually does the translating work
            CultureInfo cultureInfo = new CultureInfo(language.Name);
            // new CultureInfo throws for an unknown name before any culture is changed; only the
            // calling thread's cultures are set, alongside Strings.Culture for resource lookups.
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            Strings.Culture = cultureInfo;
            // Very simple event notification
            LocalizedStrings = new Strings();
        }

        public string GetText(string resourceKey, params string[] arr)
        {
            // Format para: {1}, {2}, {3} ...
            var formatText = GetText(resourceKey);
            // The text first gets two dic replacements, then, when arguments are present,
            // string.Format fills its placeholders and the loop replaces each dic marker followed
            // by a 1-based index.
            formatText = formatText.Replace(dic["040d7fbe_0"], dic["040d7faf_0"]);
            formatText = formatText.Replace(dic["040d7fba_0"], dic["040d7fb7_0"]);
            // A null or empty arr skips formatting, so the text comes back with only the two
            // replacements applied; a placeholder index at or beyond arr.Length makes
            // string.Format throw FormatException.
            if (arr != null && arr.Length > 0)
            {
                formatText = string.Format(formatText, arr);
                int i = 0;
                while (i < arr.Length)
                {
                    // With arr = {"A","B"}, the loop replaces the marker followed by "1" with "A",
                    // then the marker followed by "2" with "B".
                    formatText = formatText.Replace(dic["040d7fbb_0"] + (i + 1).ToString(), arr[i].ToString());

                    i++;
                }
            }
            return formatText;
        }
    }
}
