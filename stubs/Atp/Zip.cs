// Stand-in for Atp.Compression's Zip archive writer, over System.IO.Compression: Create starts a
// new archive file, AddFile writes one entry, Close finishes it.
using System.IO;
using System.IO.Compression;

namespace Atp.Compression
{
    public class Zip
    {
        private ZipArchive archive;

        public void Create(string fileName)
        {
            archive = new ZipArchive(new FileStream(fileName, FileMode.Create), ZipArchiveMode.Create);
        }

        public void AddFile(byte[] data, string entryName)
        {
            using (Stream entry = archive.CreateEntry(entryName).Open())
                entry.Write(data, 0, data.Length);
        }

        public void Close()
        {
            archive.Dispose();
            archive = null;
        }
    }
}
