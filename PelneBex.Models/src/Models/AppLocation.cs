using PelneBex.Models.Abstractions;
using Gardavex.Sdk;

namespace PelneBex.Models.Models;

/// <summary>
/// Answers the path of the running instance, and where a portable install lives.
/// </summary>
internal class AppLocation : IAppLocation
{
    private readonly IModelPlatform _platform;

    /// <summary>
    /// Every path below is computed on first use and then cached for the lifetime of the instance.
    /// </summary>
    private string? _startFolderPath;

    private string? _realStartPath;

    private string? _realRootPath;

    private bool? _isRealDeviceRemovable;

    private bool? _isRealRootWritable;

    private string? _portableFolderPath;

    public AppLocation(IModelPlatform platform)
    {
        _platform = platform;
    }

    /// <summary>
    /// The path to the folder with the currently running executable.
    /// </summary>
    public string StartFolderPath => _startFolderPath ??= GetStartFolderPath();

    /// <summary>
    /// Thet path to the currently running folder, with links resolved. This is useful if running
    /// e.g. via a link, and the result e.g. writes configuration files relative to the app.
    /// </summary>
    public string RealStartFolderPath => _realStartPath ??= _platform.RealStartFolderPath(StartFolderPath);

    /// <summary>
    /// The root path of any storage device, local or remote. Which e.g. if on a USB memory stick
    /// could be F:\ etc. If on a cloud storage may be the path to the storage folder instance.
    /// This always applies to the currently running "real" folder, i.e. the physical location of
    /// the currently running copy of the software.
    /// </summary>
    public string RealRootPath => _realRootPath ??= _platform.DeviceRootPath(RealStartFolderPath);

    /// <summary>
    /// True if the current <see cref="RealRootPath"/> is a removable device, e.g. a memory stick.
    /// </summary>
    public bool IsRealDeviceRemovable => (_isRealDeviceRemovable ??= _platform.IsOnRemovableDevice(RealRootPath));

    /// <summary>
    /// True if the <see cref="RealRootPath"/> is writable.
    /// </summary>
    public bool IsRealRootWritable => (_isRealRootWritable ??= IsWritableInternal(RealRootPath));

    /// <summary>
    /// The path to the executable "launch" path, which may or may not be the case, the important
    /// thing is that if this is some kind of portable installation,
    /// this is somehow at the root of that portable installation. So, if parent(s) are removed,
    /// the portable path should appear. Precisely how depends on how the software is installed
    /// as portable.
    /// </summary>
    public string PortableFolderPath => _portableFolderPath ??= GetPortableFolderPath();

    private static string GetExecutablePath()
    {
        string[] startArgs = XfApiFactory.Start().StartArgs(string.Empty);
        // The last start argument is taken as the executable path.
        return startArgs[^1];
    }

    private static string GetStartFolderPath() => Path.GetDirectoryName(GetExecutablePath()) ?? throw new InvalidOperationException("Can't find myself.");

    private string GetPortableFolderPath()
    {
        FileInfo fileInfo = new(GetExecutablePath());
        // Links are followed to their final target so that a linked launch resolves to the
        // physical copy.
        string path = fileInfo.ResolveLinkTarget(true)?.FullName ?? fileInfo.FullName;
        string folderPath = _platform.RealStartFolderPath(Path.GetDirectoryName(path) ?? throw new InvalidOperationException("Can't find myself."));
        return _platform.PortableFolderPath(Path.Combine(folderPath, Path.GetFileName(path)));
    }

    /// <summary>
    /// Proves writability by actually creating a uniquely named file. It is removed on close and
    /// never overwrites, since CreateNew fails if the name already exists.
    /// </summary>
    private static bool CrossPlatformWriteable(string folderPath)
    {
        string temporaryFilePath = Path.Combine(folderPath, Path.GetRandomFileName());

        try
        {
            using FileStream outputFileStream = new(temporaryFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose);
            return true;
        }
        catch
        {
            return false;
        }
    }


    private static bool IsWritableInternal(string folderPath)
    {
        DirectoryInfo directoryInfo = new(folderPath);
        // The attribute test runs first, and the probe file is created only for an existing folder
        // that is not marked read-only.
        return directoryInfo.Exists && !directoryInfo.Attributes.HasFlag(FileAttributes.ReadOnly) && CrossPlatformWriteable(directoryInfo.FullName);
    }
}
