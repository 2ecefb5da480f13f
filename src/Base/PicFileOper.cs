/*
 * Static helpers for icon image files kept under the writable path that BJUtility.GetWritablePath
 * resolves from a bare file name. They save bytes, read them back, delete a file, check that it
 * exists and return its full path.
 */
using System;
using System.IO;

namespace Base
{
    public class PicFileOper
    {
        public PicFileOper()
        {
        }

        public static void SaveIcon(String filename, byte[] bytes)
        {
            BJUtility.WriteBytesToFile(bytes, filename);
        }

        public static Boolean DelIcon(String iconStr)
        {
            // Returns false when the file is missing or deleting it throws, and true only after
            // File.Delete returns.
            if (!IsContainsIcon(iconStr))
            {
                return false;
            }
            try
            {
                if (File.Exists(BJUtility.GetWritablePath(iconStr)))
                {
                    File.Delete(BJUtility.GetWritablePath(iconStr));
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        public static byte[] GetIcon(string filename)
        {
            byte[] bytes = FL.v1.File.FileReadWrite.Instance.ReadAllBytes(BJUtility.GetWritablePath(filename), false);
            return bytes;
        }

        public static String GetFileFullName(String filename)
        {
            // Existence is checked on the resolved writable path, not on the name passed in.
            FileInfo file = new FileInfo(BJUtility.GetWritablePath(filename));
            if (file.Exists)
            {
                return BJUtility.GetWritablePath(filename);
            }
            // A missing file is signalled by an empty string rather than null.
            return String.Empty;
        }

        public static Boolean IsContainsIcon(String filename)
        {
            FileInfo file = new FileInfo(BJUtility.GetWritablePath(filename));
            if (file.Exists)
            {
                return true;
            }
            return false;
        }
    }
}
