using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using evdaro.Competition;
using evdaro.Localization;
using OfficeOpenXml;
using Xunit;
using L = evdaro.Localization.Localization;

namespace QuariRex.Tests
{
    public class LocalizationTests
    {
        static void WithUICulture(string name, Action action)
        {
            var ui = Thread.CurrentThread.CurrentUICulture;
            try { Thread.CurrentThread.CurrentUICulture = new CultureInfo(name); action(); }
            finally { Thread.CurrentThread.CurrentUICulture = ui; }
        }

        [Fact]
        public void StringsPropertyGivesItsText()
        {
            Assert.Equal("Helligkeit", QuariRex.Localization.Strings.Brightness);
            Assert.Equal("AlgendsData", QuariRex.Localization.Strings.AlgendsDataFolder);
            Assert.Equal("Enabled", evdaro.Wpf.Strings.Enabled);
        }

        [Fact]
        public void ResourceLocalizationGivesUiAndPrintOutTexts()
        {
            WithUICulture("en-US", () =>
            {
                var loc = new ResourceLocalization("QuariRex.Tests.Texts", L.enumLanguage.German, L.enumLanguage.English);
                Assert.Equal("Startliste", loc["Title"]);
                Assert.Equal("Start list", loc.GetStringPrintOuts("Title"));
                Assert.Equal("Bib 7" + Environment.NewLine + "starts at 12:00", loc.GetString("Start", "7", "12:00"));
                Assert.Equal("UI-String Nope NOT FOUND", loc["Nope"]);
            });
        }

        [Fact]
        public void ResourceLocalizationPrintsOutInSpanish()
        {
            WithUICulture("en-US", () =>
                Assert.Equal("Lista de salida", new ResourceLocalization("QuariRex.Tests.Texts", L.enumLanguage.German, L.enumLanguage.Spanish).GetStringPrintOuts("Title")));
        }

        [Fact]
        public void SimpleLocalizationPicksGermanByUICulture()
        {
            var map = new Dictionary<string, string[]> { { "Start", new[] { "Bib $1 starts", "Startnummer $1 startet" } } };
            WithUICulture("de-AT", () => Assert.Equal("Startnummer 7 startet", new SimpleLocalization(map).Read("Start", "7")));
            WithUICulture("en-US", () => Assert.Equal("Bib 7 starts", new SimpleLocalization(map).Read("Start", "7")));
        }

        [Fact]
        public void DataTableLocalizationReadsItsTable()
        {
            var loc = new DataTableLocalization(null);
            loc.DataTable.Rows.Add("Start", "", "Bib <param1\\nat {1}");
            Assert.Equal("Bib 7" + Environment.NewLine + "at 12:00", loc.GetString("Start", "7", "12:00"));
            Assert.Equal("<Error Loading 'Nope'>", loc.GetString("Nope"));
        }

        class AppTexts : WpfLocalization
        {
            public override ResourceManager GetResourceManager() { return QuariRex.Localization.Strings.ResourceManager; }
        }

        [Fact]
        public void WpfLocalizationPrefersTheOverrideFile()
        {
            // The override file the program looks for at start: Localization/<exe>.<language>.xlsx, key in column A, text in column C.
            var file = Path.Combine("Localization", Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + ".en.xlsx");
            Directory.CreateDirectory("Localization");
            using (var package = new ExcelPackage())
            {
                var ws = package.Workbook.Worksheets.Add("Texts");
                ws.Cells[1, 1].Value = "Key";
                ws.Cells[2, 1].Value = "QuariRex.Localization.Strings.Brightness";
                ws.Cells[2, 3].Value = "Brightness";
                package.SaveAs(new FileInfo(file));
            }
            var init = typeof(WpfLocalization).TypeInitializer;
            try
            {
                WithUICulture("en-US", () => init.Invoke(null, null));
                var texts = new AppTexts();
                Assert.Equal("Brightness", texts.GetText("Brightness"));
                Assert.Equal("Uhr", texts.GetText("Clock"));
                Assert.Equal("<Nope not found>", texts.GetText("Nope"));
                Assert.Equal("da", texts.GetLanguageByName("DA").Name);
                Assert.Equal("English (US)", texts.GetLanguageByCulture(new CultureInfo("en-US")).FriendlyName);
            }
            finally
            {
                File.Delete(file);
                init.Invoke(null, null);
            }
        }

        [Fact]
        public void LocalizedAttributesAndEnumConverter()
        {
            var property = TypeDescriptor.GetProperties(typeof(Sample))["Value"];
            Assert.Equal("1/10 s", property.DisplayName);
            Assert.Equal("<TrimDescription not found>", property.Description);
            var converter = new LocalizableEnumDisplayNameTypeConverter(typeof(Precision));
            Assert.Equal("1/100 s", converter.ConvertToString(Precision.p1_100));
            Assert.Equal(Precision.p1_100, converter.ConvertFromString("1/100 s"));
        }

        class Sample
        {
            [LocalizedDisplayName("p1_10"), LocalizedDescription("Trim")]
            public int Value { get; set; }
        }
    }
}
