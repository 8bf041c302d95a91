/*
 * Holds a share string that the UI can observe and change.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace PelneBex.Models.ViewModels;

public partial class ShareViewModel : ReactiveObject
{
    public ShareViewModel(string share)
    {
        Share = share;
    }

    public ShareViewModel()
        : this(string.Empty)
    {
    }


    [Reactive]
    public partial string Share { get; set; }
}
