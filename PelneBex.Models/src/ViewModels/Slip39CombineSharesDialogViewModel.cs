using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Extensions;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.ViewModels;

/// <summary>
/// Combines SLIP-39 shares typed or pasted by the user back into the secret, through the tool.
/// </summary>
public partial class Slip39CombineSharesDialogViewModel : ViewModelBase
{
	private readonly IFileShellOpen _fileShellOpen;
	private readonly IXfApiFactory _xfApiFactory;

	public Slip39CombineSharesDialogViewModel(IFileShellOpen fileShellOpen, IXfApiFactory xfApiFactory)
	{
		_fileShellOpen = fileShellOpen;
		_xfApiFactory = xfApiFactory;
		Prompt = Gardavex.Texts.Texts.WatermarkPasswordShare;
		Secret = string.Empty;
		Error = string.Empty;
		MaskingChar = "●";
		// The view focuses the first share field when it opens, so there is always one.
		Shares = [new ShareViewModel()];
	}

	protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
	{
		c(this.ObserveAny(nameof(ShowingSecret)).Subscribe(_ => MaskingChar = ShowingSecret == true ? string.Empty : "●"));
		// Typing into the last field adds an empty one, so any number of shares can be entered.
		c(Shares.ObserveAnyItem(nameof(ShareViewModel.Share)).Subscribe(_ =>
		{
			if (Shares.Count == 0 || Shares[^1].Share.Length > 0)
			{
				Shares.Add(new ShareViewModel());
			}
		}));
		// The shares are combined when typing pauses, so OK is offered once they give the secret.
		c(Shares.ObserveAnyItem(nameof(ShareViewModel.Share))
			.Throttle(TimeSpan.FromSeconds(0.5))
			.ObserveOn(RxSchedulers.MainThreadScheduler)
			.SelectAsync(async _ => { await CombineAsync(); return RxVoid.Default; })
			.Subscribe());
		return Task.FromResult(RxVoid.Default);
	}

	[Reactive] public partial string Prompt { get; set; }

	[Reactive] public partial string Secret { get; set; }

	[Reactive] public partial string Error { get; set; }

	[Reactive] public partial string MaskingChar { get; set; }

	public ObservableCollection<ShareViewModel> Shares { get; }

	[Reactive] public partial bool? ShowingSecret { get; set; }

	[Reactive] public partial bool? IsOk { get; private set; }

	[Reactive] public partial bool? Exit { get; set; }

	[ReactiveCommand]
	private void Ok()
	{
		Exit = IsOk;
	}

	/// <summary>
	/// Combines the non-empty shares; from two on, too few or unrelated shares give no secret and an error.
	/// </summary>
	private async Task CombineAsync()
	{
		string[] shares = [.. Shares.Select(s => s.Share.Trim()).Where(s => s.Length > 0)];
		Error = string.Empty;
		if (shares.Length < 2)
		{
			return;
		}

		var combined = await BeBusyAsync(() => _xfApiFactory.Create().Slip39CombineAsync(shares));
		Secret = combined?.Value?.Text ?? string.Empty;
		IsOk = Secret.Length > 0;
		Error = IsOk == true ? string.Empty : Gardavex.Texts.Texts.MessageNoCombination;
	}

	[ReactiveCommand]
	private bool? ShowHideSecret()
	{
		ShowingSecret = !(ShowingSecret ?? false);
		return ShowingSecret;
	}

	[ReactiveCommand]
	private async Task CopySecret()
	{
		await Clipboard.SetTextAsync(Secret);
	}

	[ReactiveCommand]
	private void Help()
	{
		_fileShellOpen.Open(new Uri(Gardavex.Texts.Texts.GardavexHelpUrl("#sss")));
	}

	[ReactiveCommand]
	private void Cancel()
	{
	}
}
