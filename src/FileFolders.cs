using QuariRex.Localization;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace QuariRex
{
    /// <summary>
    /// Klasa tworzy foldery konfiguracji aplikacji na dysku
    /// </summary>

    public class FileFolders
    {
        private readonly string appName;
        private readonly string wellcomeMessage;


        /// <summary>
        /// The folder name is chosen from IsAdvanceMode once, at construction, and later mode
        /// changes do not affect this instance. Application.Current must be an App.
        /// </summary>
        public FileFolders(): this((Application.Current as App).IsAdvanceMode ? Strings.AlgendsAdvance2 : Strings.AlgendsDataFolder, "")
        {
        }

        public FileFolders(string appName, string wellcomeMessage) 
        {
            this.appName = appName;
            this.wellcomeMessage = wellcomeMessage;
        }

        /// <summary>
        /// Uchwyt do głównego folderu installacji daldemexClock
        /// </summary>
        public string ProgramPath { get => Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location); }

        /// <summary>
        /// Uchwyt do folderu AlgendsData
        /// </summary>
        public string DaldemexDataPath
        {
            get
            {
                // Personal is the user's Documents folder. The folder is created on every access
                // if missing, so every getter below can rely on it existing.
                var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), appName);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Uchwyt do folderu bibsData
        /// </summary>
        public string BibsData
        {
            get => MakeDirecory(DaldemexDataPath, @"dataCzasy");
        }

        /// <summary>
        /// Uchwyt do folderu consoleConfig
        /// </summary>
        public string ConsoleConfig
        {
            get => MakeDirecory(DaldemexDataPath, @"ConsoleConfig");
        }

        /// <summary>
        /// Uchwyt do pliku paczki (plik .pac)
        /// </summary>
        public string PakageData { get => Path.Combine(DaldemexDataPath, $"{wellcomeMessage}.pac"); }

        /// <summary>
        /// Pobierz ścieżkę do nowego katologu w folderze aplikacji
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public string MakePath(string folder)
        {
            // This only combines the path. Unlike MakeDataDirectory, it does not create the
            // subfolder.
            return Path.Combine(DaldemexDataPath, folder);
        }

        /// <summary>
        /// Połączenie głównej ścieżki z jej podkomponentami
        /// </summary>
        /// <param name="path"></param>
        /// <param name="adds"></param>
        /// <returns></returns>
        public string PathAdds(string path, string adds)
        {
            return Path.Combine(path, adds);
        }

        /// <summary>
        /// Utwórz katalog w folderze aplikacji
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public string MakeDataDirectory(params string[] paths)
        {
            // Prepends the data root. For example, ("a", "b") gives Documents\<appName>\a\b,
            // created along with any missing parents. As with Path.Combine, a rooted element
            // discards everything before it.
            string[] allPaths = new string[paths.Length + 1];
            allPaths[0] = DaldemexDataPath;
            Array.Copy(paths, 0, allPaths, 1, paths.Length);
            return MakeDirecory(allPaths);
        }

        /// <summary>
        /// Pobierz ścieżkę w folderze aplikacji
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public string CombineDataPath(params string[] paths)
        {
            // Same layout as MakeDataDirectory, but nothing beyond the data root is created.
            string[] allPaths = new string[paths.Length + 1];
            allPaths[0] = DaldemexDataPath;
            Array.Copy(paths, 0, allPaths, 1, paths.Length);
            return Path.Combine(allPaths);
        }

        /// <summary>
        /// Utwórz katalog aplikacji
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        public string MakeDirecory(params string[] paths)
        {
            string path = Path.Combine(paths);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }
    }
}
