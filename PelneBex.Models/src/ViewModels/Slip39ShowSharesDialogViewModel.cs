/*
 * Shows the shares of a SLIP-39 split and the secret they rebuild. When Slip39 is set, the first
 * group's shares, up to its threshold, are combined through an API client to fill Secret, and
 * Shares is refilled in the format named by ShareFormat. Subscriptions made on activation keep
 * MaskingChar, Secret, Shares and Description in step with these reactive properties. The commands
 * copy values to the clipboard or toggle whether the secret is shown.
 */
using System.Collections.ObjectModel;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Extensions;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Sdk.Abstractions;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class Slip39ShowSharesDialogViewModel : ViewModelBase
{
	private readonly IFileShellOpen _fileShellOpen;
	private readonly IXfApiFactory _xfApiFactory;

	public Slip39ShowSharesDialogViewModel(IFileShellOpen fileShellOpen, IXfApiFactory xfApiFactory)
	{
		_fileShellOpen = fileShellOpen;
		_xfApiFactory = xfApiFactory;
		Description = string.Empty;
		Secret = string.Empty;
		// MaskingChar starts as the dot, so the secret stays masked until ShowingSecret becomes
		// true.
		MaskingChar = "●";
		ShareFormat = "Slip39";
		Shares = [];
	}

	protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
	{
		c(this.ObserveAny(nameof(ShowingSecret)).Subscribe(_ =>
		{
			// Any value other than true, including null, keeps the mask on.
			MaskingChar = ShowingSecret == true ? string.Empty : "●";
		}));
		c(this.ObserveAny(nameof(Slip39)).Select(_ => Slip39).SelectAsync(async s39 =>
		{
			if (s39 is null) return RxVoid.Default;
			// Only the first group is used, and only its first Threshold shares are sent; with
			// five shares and a threshold of 3, shares one to three are combined.
			string[] shares = [.. s39.Groups[0].Shares.Select(share => share.Slip39).Take(s39.Groups[0].Threshold)];

			var xfapi = _xfApiFactory.Create();
			var combined = await xfapi.Slip39CombineAsync(shares);
			// A null result at either level leaves Secret empty rather than null.
			Secret = combined?.Value?.Text ?? string.Empty;
			return RxVoid.Default;
		}).Subscribe());
		c(this.ObserveAny(nameof(Slip39), nameof(ShareFormat)).Select(_ => (Slip39, ShareFormat)).Subscribe(tuple =>
		{
			(var slip39, var targetFormat) = tuple;
			if (slip39 is null)
			{
				Description = string.Empty;
				return;
			}
			// The collection is cleared and refilled in place, so the same instance stays bound; a
			// format other than the three cases adds nothing.
			Shares.Clear();
			foreach (var share in slip39.Groups[0].Shares)
			{
				switch (targetFormat)
				{
					case "Hex":
						Shares.Add(share.Hex);
						break;
					case "Base64":
						Shares.Add(share.Base64);
						break;
					case "Slip39":
						Shares.Add(share.Slip39);
						break;
				}
			}
			Description = Gardavex.Texts.Texts.ViewSharesDescriptionFormat(slip39.Groups[0].Threshold);
		}));
		return Task.FromResult(RxVoid.Default);
	}


	[Reactive] public partial string Description { get; set; }

	[Reactive] public partial Slip39? Slip39 { get; set; }

	[Reactive] public partial string Secret { get; set; }

	public ObservableCollection<string> Shares { get; }

	[Reactive] public partial string MaskingChar { get; set; }

	[Reactive] public partial bool? ShowingSecret { get; set; }

	[Reactive] public partial string ShareFormat { get; set; }


	#region Commands

	[ReactiveCommand]
	private void Help()
	{
		_fileShellOpen.Open(new Uri(Gardavex.Texts.Texts.GardavexHelpUrl("#sss")));
	}

	[ReactiveCommand]
	private bool? ShowHideSecret()
	{
		// Null counts as not showing, so the first call moves to true; the new value is also the
		// command's result.
		ShowingSecret = !(ShowingSecret ?? false);
		return ShowingSecret;
	}

	[ReactiveCommand]
	private async Task CopySecret()
	{
		await Clipboard.SetTextAsync(Secret);
	}

	[ReactiveCommand]
	private async Task Copy(string cb)
	{
		await Clipboard.SetTextAsync(cb);
	}

	[ReactiveCommand]
	private async Task CopyAll()
	{
		var str = string.Join("\n", Shares);
		await Clipboard.SetTextAsync(str);
	}

	[ReactiveCommand]
	private void Cancel()
	{
	}

	#endregion
}
