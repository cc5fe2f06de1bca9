using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace evdaro.Wpf {
}
