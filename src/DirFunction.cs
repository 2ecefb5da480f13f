/*
 * Static file-system helpers: a project name read from the process command line, a recursive
 * delete that empties a directory's contents but leaves the directory itself, and a recursive copy
 * of a directory tree. A missing source directory is logged and ignored rather than thrown.
 */
using System.IO;
using UnityEngine;
using System;

public class DirFunction
{
    public static string projectName
    {
        get
        {
            // Takes the text between the first and second dash of the first argument that starts
            // with "project", so "project-demo" gives "demo"; with no such argument the name is
            // "test".
            foreach (string arg in Environment.GetCommandLineArgs())
                if (arg.StartsWith("project"))
                    return arg.Split("-"[0])[1];
            return "test";
        }
    }

    public static void DeleteFolder(string dir)
    {
        if (!Directory.Exists(dir))
        {
            Debug.Log("no such dir " + dir);
            return;
        }
        foreach (string d in Directory.GetFileSystemEntries(dir))
        {
            if (File.Exists(d))
            {
                //当父目录没有写权限时，子目录又不继承父目录的权限时，子目录的访问属性变为只读  
                FileInfo fileInfo = new FileInfo(d);
                // Clears the read-only flag first, since File.Delete fails on read-only files.
                if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") != -1)
                {
                    fileInfo.Attributes = FileAttributes.Normal;
                }
                File.Delete(d);
            }
            else
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(d);
                // Empties a non-empty subdirectory first because Directory.Delete without the
                // recursive flag only removes empty directories.
                if (directoryInfo.GetFileSystemInfos().Length != 0)
                {
                    DeleteFolder(directoryInfo.FullName);
                }
                Directory.Delete(d);
            }
        }
    }

    public static void CopyDirectory(string sourcePath,string destinationPath)
    {
        if (!Directory.Exists(sourcePath))
        {
            Debug.Log("no such dir " + sourcePath);
            return;
        }
        DirectoryInfo info = new DirectoryInfo(sourcePath);
        
        Directory.CreateDirectory(destinationPath);
        foreach (FileSystemInfo fsi in info.GetFileSystemInfos())
        {
            string destName = Path.Combine(destinationPath, fsi.Name);
            if (fsi is System.IO.FileInfo)            
            {
                // Existing files at the destination are overwritten.
                File.Copy(fsi.FullName, destName, true);
            }
            else
            {
                Directory.CreateDirectory(destName);
                CopyDirectory(fsi.FullName, destName);
            }
        }
    }


}
