using System;
using System.Collections.Generic;

namespace evdaro.Communication.Wpf
{
    // The texts that the partial classes of evdaro.Communication.Wpf read as dic["..."].
    public partial class Localization
    {
        /// <summary>
        /// A single table shared by reference with Language, LocalizedDescriptionAttribute and
        /// StatusBarItem, so a change is visible to all of them. Keys must match the lookups
        /// exactly. A duplicate key makes the type initializer throw, which breaks every class that
        /// reads this table.
        /// </summary>
        internal static readonly Dictionary<string, string> dic = new Dictionary<string, string>
        {
            { "040d7faa_0", "System" },             // language list: the system culture, English (US), Arabic
            { "040d7fb2_0", "English (US)" },
            { "040d7fb9_0", "Arabic (Lebanon)" },
            { "040d7fb5_0", "LocalizedStrings" },   // property changed
            { "040d7fc1_0", "" },                   // GetText: before the lookup, and a key not found
            { "040d7fc2_0", "<not found>" },
            { "040d7fbe_0", "\\n" }, { "040d7faf_0", Environment.NewLine },
            { "040d7fba_0", "\\t" }, { "040d7fb7_0", "\t" },
            { "040d7fbb_0", "<param" },             // <param1>, <param2> ...
            { "040d7fac_0", "" }, { "040d7fae_0", "Search" },   // Language.CreateToSearch: Name, FriendlyName
            { "040d7fa1_0", " (" }, { "040d7fa6_0", ")" },      // Language: FriendlyName (Name)
            { "040d7fdd_0", "Description" },        // description key = display name key + this
            // StatusBarItem: context menu headers and icons, the TCP client count "text (n)"
            { "040d7fa7_0", "Connect" }, { "040d7fb4_0", "pack://application:,,,/QuariRex;component/evdaro/Communication/Images/connect.png" },
            { "040d7fb0_0", "Disconnect" }, { "040d7fa9_0", "pack://application:,,,/QuariRex;component/evdaro/Communication/Images/disconnect.png" },
            { "040d701a_0", "Settings" }, { "040d6ff0_0", "pack://application:,,,/QuariRex;component/evdaro/Communication/Images/settings.png" },
            { "040d7056_0", "Communication window" }, { "040d702f_0", "pack://application:,,,/QuariRex;component/evdaro/Communication/Images/communicationwindow.png" },
            { "040d7846_0", " (" }, { "040d7969_0", ")" },
        };
    }

    public partial class Language
    {
        /// <summary>
        /// Assigns the same Dictionary instance, not a copy.
        /// </summary>
        static Dictionary<string, string> dic = Localization.dic;
    }

    public partial class LocalizedDescriptionAttribute
    {
        static Dictionary<string, string> dic = Localization.dic;
    }

    public partial class StatusBarItem
    {
        static Dictionary<string, string> dic = Localization.dic;
    }
}
