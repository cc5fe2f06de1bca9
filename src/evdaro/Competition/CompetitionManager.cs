/*
 * Holds one competition object of type T together with the path it is stored at, and raises
 * PropertyChanged when either changes. Load deserialises the file with GraphSerializer and raises
 * EventLoaded. Save serialises the object back to the stored path. Create and Load call each
 * other: Create writes a fresh T and then loads it back, and Load of a missing file creates one.
 * An optional background loop marshals onto the creating thread each minute, copies the current
 * file into an AutomaticBackup folder, then saves again. The copy and the writes lock this
 * instance so they do not overlap.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using evdaro.Assorted;
using evdaro.Serialization;
using Microsoft.Win32;

namespace evdaro.Competition
{
    public class CompetitionManager<T> : INotifyPropertyChanged where T : class, new()
    {
        #region Public Properties

        private T _competition;

        public T Competition
        {
            get { return _competition; }
            set
            {
                _competition = value;
                OnPropertyChanged("Competition");
            }
        }

        /// <summary>
        /// Set to true while the file is being deserialised, so PropertyChanged handlers for
        /// Competition can tell a load from an edit.
        /// </summary>
        public bool IsLoading = false;

        string _filename = "";

        public string Filename
        {
            get { return _filename; }
            set
            {
                _filename = value;
                OnPropertyChanged("Filename");
            }
        }
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler<EventLoadedEventArgs> EventLoaded;
        #endregion

        #region Automatic backup

        /// <summary>
        /// This is the pause after each backup pass. The first pass runs as soon as the thread
        /// starts.
        /// </summary>
        TimeSpan _backupInterval = TimeSpan.FromMinutes(1);

        Thread _threadBackup;

        // the thread that creates the manager (the UI thread) edits the competition: the backup runs there too
        readonly SynchronizationContext _owner = SynchronizationContext.Current ?? new SynchronizationContext();

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive. The loop has
        /// no exit, so it runs until the process ends.
        /// </summary>
        private void StartBackupThread()
        {
            _threadBackup = new Thread(BackupThreadMethod);
            _threadBackup.Priority = ThreadPriority.BelowNormal;
            _threadBackup.IsBackground = true;
            _threadBackup.Start();
        }

        private void BackupThreadMethod()
        {
            while (true)
            {
                // Send blocks this thread until the delegate has finished on the owner thread, so
                // the sleep counts from the end of each pass. Any exception is swallowed to keep
                // the loop alive. If the copy throws, the save is skipped for that pass.
                _owner.Send(delegate
                {
                    try
                    {
                        CreateAutomaticBackup();
                        Save();

                    }
                    catch (Exception)
                    {
                    }
                }, null);

                Thread.Sleep(_backupInterval);
            }
        }

        /// <summary>
        /// Copies the file as last saved, before the following Save overwrites it, so each backup
        /// holds the previous state. The copy name is the current time in yyyy-MM-dd_HH-mm-ss form,
        /// then " _ ", then the original file name. File.Copy does not overwrite, so a second
        /// backup within the same second throws. It also throws if the file does not exist on disk.
        /// </summary>
        public void CreateAutomaticBackup()
        {
            if (Competition == null || string.IsNullOrEmpty(_filename))
                return;

            string directoryName = Path.GetDirectoryName(_filename);
            string filename = Path.GetFileName(_filename);
            // If the stored path has no directory part, GetDirectoryName yields an empty string,
            // and the folder is created relative to the working directory.
            string automaticDirectory = Path.Combine(directoryName, "AutomaticBackup");
            if (Directory.Exists(automaticDirectory) == false)
                Directory.CreateDirectory(automaticDirectory);

            var filenameBackup = Path.Combine(automaticDirectory, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + " _ " + filename);
            lock (this)
                File.Copy(_filename, filenameBackup);
        }
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// The parameterless constructor always starts the periodic backup thread.
        /// </summary>
        public CompetitionManager()
            : this(true)
        {
        }

        public CompetitionManager(bool savePeriodically)
        {
            if (savePeriodically)
                StartBackupThread();
        }
        #endregion

        #region Public Methods

        public void LoadOrCreate(string directory, string extension)
        {
            var dlg = new OpenFileDialog();
            // For example, the extension "cmp" gives the filter "Competition cmp (*.cmp)|*.cmp".
            dlg.Filter = "Competition " + extension + " (*." + extension + ")|*." + extension;
            dlg.InitialDirectory = directory;
            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no choice.
            if (result == true)
            {
                if (File.Exists(dlg.FileName))
                    Load(dlg.FileName);
                else
                    Create(dlg.FileName);
            }
        }

        public void LoadOrCreate(string filename)
        {
            if (File.Exists(filename))
                Load(filename);
            else
                Create(filename);
        }

        public void Create(string directory, string extension)
        {
            var dlg = new SaveFileDialog();
            dlg.Filter = "Competition " + extension + " (*." + extension + ")|*." + extension;
            dlg.InitialDirectory = directory;
            var result = dlg.ShowDialog();
            if (result == true)
                Create(dlg.FileName);
        }

        /// <summary>
        /// After the new T is written, it is read back through Load, so Competition ends up as the
        /// deserialised instance and EventLoaded fires, just as when opening an existing file.
        /// </summary>
        public void Create(string filename)
        {
            Competition = new T();
            Filename = filename;
            Save();
            Load(filename);
        }

        /// <summary>
        /// Does nothing when no competition is held or no path has been set yet.
        /// </summary>
        public void Save()
        {
            if (Competition == null || string.IsNullOrEmpty(_filename))
                return;

            Save(_filename);
        }

        /// <summary>
        /// The lock is shared with the backup copy, so this instance never copies a file it is
        /// writing. Filename is updated after the write, so saving to another path makes that path
        /// the target for later saves and backups.
        /// </summary>
        public void Save(string filename)
        {
            lock (this)
                using (var stream = new MemoryStream()) // a throw midway leaves the file as it was
                {
                    GraphSerializer.Serialize(_competition, stream);
                    File.WriteAllBytes(filename, stream.ToArray());
                }

            Filename = filename;
        }

        public void Load(string directory, string extension)
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = "Competition " + extension + " (*." + extension + ")|*." + extension;
            dlg.InitialDirectory = directory;
            dlg.CheckFileExists = true;

            var result = dlg.ShowDialog();
            if (result == true)
                Load(dlg.FileName);
        }

        /// <summary>
        /// A missing file leads to Create, which saves a new T and then calls Load again. On that
        /// second call the file exists, so the recursion stops after one round.
        /// </summary>
        public void Load(string filename)
        {
            if (File.Exists(filename))
            {
                IsLoading = true;

                using (var stream = File.OpenRead(filename))
                {
                    Competition = GraphSerializer.Deserialize<T>(stream);
                }
                Filename = filename;

                IsLoading = false;

                Events.OnEvent(EventLoaded, this, new EventLoadedEventArgs{Filename = filename});
            }
            else
                Create(filename);
        }

        #endregion
    }

    /// <summary>
    /// Carries the path of the file that was just loaded to EventLoaded handlers.
    /// </summary>
    public class EventLoadedEventArgs : EventArgs
    {
        private string _filename;
         
        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }
    }
}
