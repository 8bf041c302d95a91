/*
 * A named file type filter holding its file patterns, empty by default.
 */
namespace PelneBex.Models.Models;

public record FileTypeFilter(string Name)
{
    public string[] Patterns { get; init; } = [];
}
