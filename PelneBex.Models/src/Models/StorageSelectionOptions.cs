/*
 * Describes how a file or folder picker is configured: a list of file type filters plus title,
 * multi-select, start folder, suggested name, overwrite prompt and default extension. Ready-made
 * presets cover picking any file, one or several encrypted ".axx" files, a folder, and saving,
 * while SaveAs builds a save configuration for a given title and name. The preset properties are
 * created once and returned as the same shared instances.
 */
namespace PelneBex.Models.Models;

public record StorageSelectionOptions(
    FileTypeFilter[] FileTypeFilters,
    string Title = "",
    bool AllowMultiple = true,
    string StartFolder = "",
    string SuggestedFileName = "",
    bool ShowOverwritePrompt = true,
    string DefaultExtension = ""
)
{
    /// <summary>
    /// Redeclared as get-only, so a with-expression can't change this or the two properties below.
    /// </summary>
    public FileTypeFilter[] FileTypeFilters { get; } = FileTypeFilters;

    public bool ShowOverwritePrompt { get; } = ShowOverwritePrompt;

    public string DefaultExtension { get; } = DefaultExtension;

    public static StorageSelectionOptions AllFiles { get; } =
        new(
            [
                new FileTypeFilter(Gardavex.Texts.Texts.DialogTextAllFiles) { Patterns = ["*"] },
            ],
            Title: ""
        );

    /// <summary>
    /// Unlike Decrypt and ReEncrypt, which keep the default AllowMultiple of true, opening takes
    /// exactly one file.
    /// </summary>
    public static StorageSelectionOptions OpenEncrypted { get; } =
        new(
            [
                new FileTypeFilter(Gardavex.Texts.Texts.DialogTextEncryptedFiles) { Patterns = ["*.axx"] },
            ],
            Title: Gardavex.Texts.Texts.DialogTitleSelectFileToOpen,
            AllowMultiple: false
        );

    public static StorageSelectionOptions RandomRename { get; } =
        new(
            [
                new FileTypeFilter(Gardavex.Texts.Texts.DialogTextEncryptedFiles) { Patterns = ["*-*.axx"] },
            ],
            Title: Gardavex.Texts.Texts.DialogTitleRandomRename
        );

    public static StorageSelectionOptions Decrypt { get; } =
        new(
            [
                new FileTypeFilter(Gardavex.Texts.Texts.DialogTextEncryptedFiles) { Patterns = ["*.axx"] },
            ],
            Title: Gardavex.Texts.Texts.DialogTitleSelectFilesToDecrypt
        );

    public static StorageSelectionOptions ReEncrypt { get; } =
        new(
            [
                new FileTypeFilter(Gardavex.Texts.Texts.DialogTextEncryptedFiles) { Patterns = ["*.axx"] },
            ],
            Title: Gardavex.Texts.Texts.DialogTitleSelectFilesToReEncrypt
        );

    /// <summary>
    /// No filters and a single pick.
    /// </summary>
    public static StorageSelectionOptions Folder { get; } =
        new(
            [],
            Title: Gardavex.Texts.Texts.DialogTitleSelectFolder,
            AllowMultiple: false
        );

    /// <summary>
    /// Returns a new instance on each call, always for one ".axx" file, with ".axx" as the default
    /// extension.
    /// </summary>
    public static StorageSelectionOptions SaveAs(string title, string suggestedFileName, bool showOverwritePrompt = true)
    {
        return new StorageSelectionOptions(
            [
                new FileTypeFilter(Gardavex.Texts.Texts.DialogTextEncryptedFiles) { Patterns = ["*.axx"] },
            ],
            Title: title,
            AllowMultiple: false,
            SuggestedFileName: suggestedFileName,
            ShowOverwritePrompt: showOverwritePrompt,
            DefaultExtension: ".axx"
        );
    }
}
