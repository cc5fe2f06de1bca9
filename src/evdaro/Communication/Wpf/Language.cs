/*
 * Holds a language as a culture name plus a display name. ToString renders it as the display name
 * followed by the culture name, with text pieces taken from dic placed between and after them.
 */
using System.Windows.Controls.Primitives;
using System.Management;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel.Design;
using System.Resources;
using System.Net.Sockets;
using System.ComponentModel.Design.Serialization;

namespace evdaro.Communication.Wpf
{
    public partial class Language
    {
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        internal static Language CreateToSearch()
        {
            return new Language() { Name = dic["040d7fac_0"], FriendlyName = dic["040d7fae_0"] };
        }

        public override string ToString()
        {
            return FriendlyName + dic["040d7fa1_0"] + Name + dic["040d7fa6_0"];
        }
    }
}
