// Stand-in for ComponentOne's C1Zip (C1.C1Zip), which no package registry serves.
// Only the members the program calls (ExceptionHandler.CreateZipFromException): C1ZipFile(path, create),
// CompressionLevel, Entries.Add(file, entryName), Close(). It writes a real zip through System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public enum CompressionLevelEnum
    {
        NoCompression,
        BestSpeed,
        DefaultCompression,
        BestCompression
    }

    public class C1ZipFile
    {
        private readonly ZipArchive archive;

        public C1ZipFile(string fileName, bool create)
        {
            archive = new ZipArchive(new FileStream(fileName, create ? FileMode.Create : FileMode.OpenOrCreate), ZipArchiveMode.Update);
            Entries = new C1ZipEntryCollection(this);
        }

        public CompressionLevelEnum CompressionLevel { get; set; } = CompressionLevelEnum.DefaultCompression;

        public C1ZipEntryCollection Entries { get; }

        public void Close()
        {
            archive.Dispose();
        }

        internal void Add(string fileName, string entryName)
        {
            var level = CompressionLevel == CompressionLevelEnum.NoCompression ? System.IO.Compression.CompressionLevel.NoCompression
                : CompressionLevel == CompressionLevelEnum.BestSpeed ? System.IO.Compression.CompressionLevel.Fastest
                : System.IO.Compression.CompressionLevel.Optimal;
            using (var source = File.OpenRead(fileName))
            using (var target = archive.CreateEntry(entryName, level).Open())
                source.CopyTo(target);
        }
    }

    public class C1ZipEntryCollection
    {
        private readonly C1ZipFile zip;

        internal C1ZipEntryCollection(C1ZipFile zip)
        {
            this.zip = zip;
        }

        public void Add(string fileName, string entryName)
        {
            zip.Add(fileName, entryName);
        }
    }
}
