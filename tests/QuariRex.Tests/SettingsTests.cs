using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Serialization;
using evdaro.Settings;
using CommandBinding = evdaro.Settings.CommandBinding;
using Microsoft.CSharp;
using Xunit;

namespace QuariRex.Tests
{
    /// <summary>
    /// With this converter, PropertyGrid expands ExchangePort into its Port. ToString gives the
    /// collapsed text that is checked below.
    /// </summary>
    [TypeConverter(typeof(ExpandableConverter<PortSettings>))]
    public class PortSettings
    {
        public int Port { get; set; } = 9101;
        public override string ToString() => "Port " + Port;
    }

    public class SettingsTests
    {
        [Fact]
        public void SettingsSaveToFileAndExpandInPropertyGrid()
        {
            // Built at run time: a public XMLSettings subclass in this assembly would make xunit's discovery
            // reflect on the inherited LoadFromFile(.., StartupEventArgs, ..), which Mono cannot load (WPF).
            var options = new CompilerParameters(new[] { typeof(XMLSettings).Assembly.Location, typeof(PortSettings).Assembly.Location, "System.Xml.dll" });
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "public class DemoSettings : evdaro.Settings.XMLSettings { public string Language { get; set; }" +
                " public QuariRex.Tests.PortSettings ExchangePort { get; set; } = new QuariRex.Tests.PortSettings(); }");
            var settings = (XMLSettings)compiled.CompiledAssembly.CreateInstance("DemoSettings");
            settings.GetType().GetProperty("Language").SetValue(settings, "fr");
            ((PortSettings)settings.GetType().GetProperty("ExchangePort").GetValue(settings)).Port = 4711;
            var file = Path.GetTempFileName();
            settings.SaveToFile(file);
            var xml = File.ReadAllText(file);
            Assert.Contains("<Language>fr</Language>", xml);
            Assert.Contains("<Port>4711</Port>", xml);
            // GetTempFileName has already created the file empty, yet saving over it leaves no
            // backup file beside it.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".backup*"));
            File.Delete(file);

            using (var grid = new PropertyGrid { SelectedObject = settings })
            {
                // SelectedGridItem can be any item, so this walks up to the root.
                var root = grid.SelectedGridItem;
                while (root.Parent != null) root = root.Parent;
                // The root's children are categories, and the properties sit one level below them.
                var item = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>())
                    .Single(g => g.Label == "ExchangePort");
                Assert.True(item.Expandable);
                Assert.Equal("Port 4711", item.PropertyDescriptor.Converter.ConvertToString(item.Value));
                Assert.Contains(item.GridItems.Cast<GridItem>(), g => g.Label == "Port" && (int)g.Value == 4711);
            }
        }

        [Fact]
        public void LegacyRenderSettingsReadTheirNumbersUnderACommaCulture()
        {
            var options = new CompilerParameters(new[] { typeof(XMLSettings).Assembly.Location, "System.Xml.dll" });
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "public class RenderManager { public double Brightness { get; set; } }" +
                " public class DemoSettings : evdaro.Settings.XMLSettings { public RenderManager RenderManager { get; set; } = new RenderManager(); }");
            var type = compiled.CompiledAssembly.GetType("DemoSettings");
            // the handler that LoadFromFile gives its XmlSerializer for elements of older files
            var xml = new XmlSerializer(type);
            // The private static handler is found by its name, so renaming it breaks this test
            // only at run time.
            xml.UnknownElement += (XmlElementEventHandler)typeof(XMLSettings).GetMethod("xml_UnknownElement", BindingFlags.NonPublic | BindingFlags.Static).CreateDelegate(typeof(XmlElementEventHandler));
            var culture = Thread.CurrentThread.CurrentCulture;
            object settings;
            try
            {
                // de-DE uses a comma as its decimal separator, so culture-dependent parsing would
                // read "0.75" wrongly.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Brightness sits directly under DemoSettings, so the serializer sees it as
                // unknown. The assert shows the handler puts it on RenderManager.
                settings = xml.Deserialize(new StringReader("<DemoSettings><Brightness>0.75</Brightness></DemoSettings>"));
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            var renderManager = type.GetProperty("RenderManager").GetValue(settings);
            Assert.Equal(0.75, renderManager.GetType().GetProperty("Brightness").GetValue(renderManager));
        }

        [Fact]
        public void CommandBindingParsesFormatsAndMatches()
        {
            var binding = new CommandBinding("Undo", ModifierKeys.Control | ModifierKeys.Shift, Key.F7);
            Assert.Equal("Control+Shift+F7", binding.ToString());

            var parsed = new CommandBinding();
            // Round trip through the KeyboardKeys text.
            parsed.Parse(binding.KeyboardKeys);
            Assert.Equal(ModifierKeys.Control | ModifierKeys.Shift, parsed.ParsedModifierKeys);
            // Matches(Key) by reflection: a direct call makes Mono resolve its overload Matches(KeyEventArgs) (WPF).
            var matches = typeof(CommandBinding).GetMethod("Matches");
            Assert.True((bool)matches.Invoke(parsed, new object[] { Key.F7 }));
            Assert.False((bool)matches.Invoke(parsed, new object[] { Key.F8 }));

            parsed.Parse("Control+NoSuchKey");
            // An unknown key name gives Key.None; it does not throw.
            Assert.Equal(Key.None, parsed.ParsedKey);
        }
    }
}
