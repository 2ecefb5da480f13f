/*
 * Packs a directory tree into a zip file, and extracts a zip held in a byte array into a target
 * folder, either all at once or as a Unity coroutine that pauses after each file. Both extract
 * methods wrap the bytes in a memory stream and walk the archive entries. They skip directory
 * entries and any entry whose resolved path leaves the target folder, create parent folders, copy
 * each file out through a 4 KB buffer, and report progress to the caller's delegate. Each sets the
 * library-wide default code page before opening the archive. After the loop, each closes the
 * archive together with its stream.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Collections;
using UnityEngine;


public class FileZipUnZip
{
    public FileZipUnZip()
    { }

    public void PackFiles(string filename, string directory)
    {
        try
        {
            FastZip fastZip = new FastZip();
            fastZip.CreateEmptyDirectories = true;
            // The third argument makes the zip recurse into subfolders, and the empty filter
            // string applies no file-name filter.
            fastZip.CreateZip(filename, directory, true, string.Empty);
            fastZip = null;
        }
        catch (Exception)
        {
            // A bare throw rethrows the original exception with its stack trace intact.
            throw;
        }
    }

    /// <summary>
    /// 将二进制数据转换为流
    /// </summary>
    /// <param name="bytes">二进制数据</param>
    public Stream BytesToStream(byte[] bytes)
    {
        Stream stream = new MemoryStream(bytes);
        return stream;
    }

    private static bool IsInsideDirectory(string dir, string path)
    {
        // Appending one separator keeps a sibling folder from passing as inside: with dir "data"
        // the root becomes "data/", so "data2/x" fails the prefix test. The ordinal comparison is
        // case-sensitive.
        string root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }

    public IEnumerator UnpackFilesAsync(byte[] bytes, string dir, SystemDelegate.IntDelegate fileFinishDel)
    {
        // This is a static library setting, so it also affects any later zip work in the process,
        // not just this archive.
        ZipConstants.DefaultCodePage = 0;
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        Stream tmp = BytesToStream(bytes);
        ZipFile zf = new ZipFile(tmp);
        int index = 0;
        foreach (ZipEntry zipEntry in zf)
        {
            if (!zipEntry.IsFile)
            {
                // Ignore directories
                continue;
            }
            String entryFileName = zipEntry.Name;
            String fullZipToPath = Path.Combine(dir, entryFileName);
            // An entry name that climbs out of the target, such as "../x.txt", resolves outside
            // the root and is skipped without being counted.
            if (!IsInsideDirectory(dir, fullZipToPath))
            {
                continue;
            }

            byte[] buffer = new byte[4096];     // 4K is optimum
            Stream zipStream = zf.GetInputStream(zipEntry);
            // Entry names can contain subfolders, so the file's parent folder is created before
            // File.Create, which would otherwise fail on a missing folder.
            string directoryName = Path.GetDirectoryName(fullZipToPath);
            if (directoryName.Length > 0) // Zip File不包括Dir...!
                Directory.CreateDirectory(directoryName);
            using (FileStream streamWriter = File.Create(fullZipToPath))
            {
                StreamUtils.Copy(zipStream, streamWriter, buffer);
            }

            index += 1;
            if (fileFinishDel != null)
            {
                fileFinishDel(index);
            }

            // The coroutine yields twice with a collection in between, so each written file costs
            // at least two resumptions after its progress callback has run.
            yield return 1;
            GC.Collect();
            yield return 1;
        }
        if (zf != null)
        {
            zf.IsStreamOwner = true; // Makes close also shut the underlying stream
            zf.Close(); // Ensure we release resources
        }
        GC.Collect();
        yield return 1;
    }

    public bool UnpackFiles(byte[] bytes, string dir, SystemDelegate.DoubleIntDelegate fileFinishDel)
    {
        ZipConstants.DefaultCodePage = 0;
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        Stream tmp = BytesToStream(bytes);
        ZipFile zf = new ZipFile(tmp);
        int index = 0;
        foreach (ZipEntry zipEntry in zf)
        {
            if (!zipEntry.IsFile)
            {
                // Ignore directories
                continue;
            }
            String entryFileName = zipEntry.Name;
            String fullZipToPath = Path.Combine(dir, entryFileName);
            if (!IsInsideDirectory(dir, fullZipToPath))
            {
                continue;
            }

            byte[] buffer = new byte[4096];     // 4K is optimum
            Stream zipStream = zf.GetInputStream(zipEntry);
            string directoryName = Path.GetDirectoryName(fullZipToPath);
            if (directoryName.Length > 0) // Zip File不包括Dir...!
                Directory.CreateDirectory(directoryName);
            using (FileStream streamWriter = File.Create(fullZipToPath))
            {
                StreamUtils.Copy(zipStream, streamWriter, buffer);
            }

            // Integer division makes this true only for multiples of 150, so the log fires at 0,
            // 150, 300 and so on. For example, 151/150*150 gives 150, which does not match 151.
            if (index == index / 150 * 150)
            {
                Debug.Log(index + "/" + zf.Count);
            }
            index += 1;
            if (fileFinishDel != null)
            {
                // The first argument is the 1-based count of files written. zf.Count counts every
                // entry, including directories and skipped ones, so the final count can stay below
                // the total.
                fileFinishDel(index, (int)zf.Count);
            }
        }
        if (zf != null)
        {
            zf.IsStreamOwner = true;
            zf.Close();
        }
        GC.Collect();
        return true;
    }
}
