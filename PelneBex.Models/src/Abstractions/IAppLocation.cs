/*
 * Read-only facts about where the app starts: folders, real root, removability, writability and
 * portable folder.
 */
namespace PelneBex.Models.Abstractions;

public interface IAppLocation
{
    string StartFolderPath { get; }

    string RealStartFolderPath { get; }

    string RealRootPath { get; }

    bool IsRealDeviceRemovable { get; }

    bool IsRealRootWritable { get; }

    string PortableFolderPath { get; }
}
