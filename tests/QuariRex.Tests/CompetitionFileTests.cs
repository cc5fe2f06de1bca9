using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using evdaro.Competition;
using evdaro.Serialization;
using Xunit;

namespace QuariRex.Tests
{
    public class CompetitionFileTests
    {
        /// <summary>
        /// Race refers back to its race, so the graph has cycles.
        /// </summary>
        public class Athlete { public string Name; public int[] Laps; public Race Race { get; set; } }

        public class Race
        {
            public string Title { get; set; }
            public DateTime Date;
            public List<Athlete> Athletes { get; set; } = new List<Athlete>();
            public Athlete Leader;
            /// <summary>
            /// Not written to the file, so a loaded object keeps the initializer's value.
            /// </summary>
            [DoNotSerialize] public string Note = "default";
        }

        [Fact]
        public void CompetitionManagerCreatesSavesLoadsAndBacksUpTheFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var file = Path.Combine(dir, "race.cmp");
            Directory.CreateDirectory(dir);
            try
            {
                // False here, unlike the parameterless constructor below, so only the explicit
                // calls write files.
                var manager = new CompetitionManager<Race>(false);
                manager.Create(file);
                manager.Competition.Title = "Sprint";
                manager.Competition.Athletes.Add(new Athlete { Name = "Anna", Laps = new[] { 61, 59 } });
                manager.Save();

                var other = new CompetitionManager<Race>(false);
                string loaded = null;
                other.EventLoaded += (s, e) => loaded = e.Filename;
                other.Load(file);
                Assert.Equal(file, loaded);
                Assert.Equal("Sprint", other.Competition.Title);
                Assert.Equal("Anna", other.Competition.Athletes[0].Name);
                Assert.Equal(new[] { 61, 59 }, other.Competition.Athletes[0].Laps);

                other.CreateAutomaticBackup();
                var backup = Assert.Single(Directory.GetFiles(Path.Combine(dir, "AutomaticBackup")));
                // The backup goes into an AutomaticBackup folder beside the file, and its name
                // ends with the file name after " _ ".
                Assert.EndsWith(" _ race.cmp", backup);
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(backup));
            }
            finally { Directory.Delete(dir, true); }
        }

        // a UI thread's context: what is sent to it runs when that thread takes it
        class UiThread : SynchronizationContext
        {
            /// <summary>
            /// Only Send is captured; Post keeps the base behaviour of queuing to the thread pool.
            /// </summary>
            public readonly BlockingCollection<Action> Calls = new BlockingCollection<Action>();

            public override void Send(SendOrPostCallback d, object state)
            {
                var done = new ManualResetEventSlim();
                Calls.Add(() => { d(state); done.Set(); });
                done.Wait();
            }
        }

        [Fact]
        public void CompetitionManagerBacksUpOnTheThreadThatEditsTheCompetition()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var file = Path.Combine(dir, "race.cmp");
            Directory.CreateDirectory(dir);
            var ui = new UiThread();
            var previous = SynchronizationContext.Current;
            // Installed before the manager is built, so the manager can capture it as the editing
            // thread's context.
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                var manager = new CompetitionManager<Race>(); // backs up and saves periodically
                manager.Create(file);
                manager.Competition.Athletes.Add(new Athlete { Name = "Anna" }); // no backup walks the list meanwhile
                Assert.True(ui.Calls.TryTake(out var backup, 5000));
                // Runs the backup on this thread, the same one that edited the list.
                backup();

                Assert.Single(Directory.GetFiles(Path.Combine(dir, "AutomaticBackup")));
                Assert.Equal("Anna", BinarySerialization.FromGraph<Race>(file).Athletes[0].Name);
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); Directory.Delete(dir, true); }
        }

        [Fact]
        public void GraphFileKeepsListsAndSharedReferencesAndSkipsDoNotSerialize()
        {
            var race = new Race { Title = "Relay", Date = new DateTime(2024, 5, 1, 10, 30, 0), Note = "changed" };
            race.Athletes.Add(new Athlete { Name = "Ben", Race = race });
            race.Athletes.Add(new Athlete { Name = "Cleo" });
            race.Leader = race.Athletes[1];
            var file = Path.GetTempFileName();
            try
            {
                race.ToGraph(file);
                var back = BinarySerialization.FromGraph<Race>(file);
                Assert.Equal(("Relay", race.Date), (back.Title, back.Date));
                Assert.Equal(new[] { "Ben", "Cleo" }, back.Athletes.ConvertAll(a => a.Name));
                // Shared references survive: the leader is the same object as the second athlete.
                Assert.Same(back.Athletes[1], back.Leader);
                Assert.Same(back, back.Athletes[0].Race);
                // A null array stays null instead of becoming empty.
                Assert.Null(back.Athletes[1].Laps);
                Assert.Equal("default", back.Note);

                var shorter = new Race { Title = "R" };   // saved over the longer file, it leaves none of it behind
                shorter.ToGraph(file);
                var alone = new MemoryStream();
                GraphSerializer.Serialize(shorter, alone);
                // Compared with a fresh stream, so any leftover tail of the longer file would
                // show.
                Assert.Equal(alone.ToArray(), File.ReadAllBytes(file));
            }
            finally { File.Delete(file); }
        }
    }
}
