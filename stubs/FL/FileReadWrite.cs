// Stands in for FL.v1.File.FileReadWrite (the file plug-in): reads and writes whole files.
using System.IO;

namespace FL.v1.File
{
    public class FileReadWrite
    {
        public static readonly FileReadWrite Instance = new FileReadWrite();

        public byte[] ReadAllBytes(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }

        // Callers pass false; the file is read as it is on disk.
        public byte[] ReadAllBytes(string path, bool encrypted)
        {
            return ReadAllBytes(path);
        }

        public void WriteAllBytes(string path, byte[] bytes)
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            System.IO.File.WriteAllBytes(path, bytes);
        }
    }
}
