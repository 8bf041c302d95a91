/*
 * Opens files and URIs through the operating system shell; a process started for a file goes to
 * the process monitor with the file's full path, while a URI's process is disposed at once.
 */
using System.Diagnostics;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Operations;

internal class FileShellOpen : IFileShellOpen
{
    private IOpenProcessMonitor OpenProcessMonitor;

    public FileShellOpen(IOpenProcessMonitor openProcessMonitor)
    {
        OpenProcessMonitor = openProcessMonitor;
    }

    public bool Open(FileInfo fileInfo)
    {
        ProcessStartInfo info = new ProcessStartInfo()
        {
            FileName = fileInfo.FullName,
            UseShellExecute = true,
            CreateNoWindow = true,
            WorkingDirectory = fileInfo.DirectoryName
        };

        // Refresh drops cached attributes, so a file deleted since the FileInfo was made reports
        // false.
        fileInfo.Refresh();
        if(!fileInfo.Exists)
        {
            return false;
        }

        Process? p = Process.Start(info);
        // With shell execute, Start may return null, yet Open still returns true.
        if(p is not null)
        {
            OpenProcessMonitor.Add(p, fileInfo.FullName);
        }

        return true;
    }

    public void Open(Uri uri)
    {
        ProcessStartInfo info = new ProcessStartInfo(uri.AbsoluteUri);
        info.UseShellExecute = true;
        Process.Start(info)?.Dispose();
    }
}
