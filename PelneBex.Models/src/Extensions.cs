/*
 * Gathers app-wide extension helpers and global usings for the models layer. It turns property and
 * collection change events into unit signals, builds credentials for the encryption SDK, and
 * checks whether output can be written and what a re-encrypt pass should do. It also runs a
 * sampling probe that decides whether to compress before encrypting, and shortens paths for
 * messages. The write probe shares one static cache keyed by directory with a five-second
 * lifetime, and each probe call first sweeps expired entries. Path shortening runs a binary search
 * over how many characters of the folder part still fit, then a second pass over the whole string.
 */
global using System.Collections.Concurrent;
global using System.Collections.ObjectModel;
global using System.Collections.Specialized;
global using System.ComponentModel;
global using System.Diagnostics;
global using System.Diagnostics.CodeAnalysis;
global using System.IO.Compression;
global using System.Net.Mail;
global using System.Net.NetworkInformation;
global using System.Runtime.ExceptionServices;
global using System.Security.Cryptography;
global using System.Text.RegularExpressions;
global using ReactiveUI;
global using ReactiveUI.Primitives;
global using ReactiveUI.Primitives.Core;
global using ReactiveUI.Primitives.Signals;
global using Gardavex.Common;
global using Gardavex.Common.Abstractions;
global using Gardavex.Common.Models;
global using PelneBex.Models.Abstractions;
global using PelneBex.Models.Models;
global using PelneBex.Models.StringProtection;
global using Gardavex.Sdk;
global using Gardavex.Sdk.Models;
global using Gardavex.Texts;
global using Gardavex.Words;
global using Yubico.YubiKey;
global using Yubico.YubiKey.Piv;
using System.Globalization;
using System.Text;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models;

public static partial class Extensions
{
	/// <summary>
	/// Maps a directory's full path to its last write-probe result and expiry; shared across
	/// threads, so a ConcurrentDictionary is used, which may be swept while being enumerated.
	/// </summary>
	private static readonly ConcurrentDictionary<string, CacheEntry> CanWriteRelatedCache = new();
	/// <summary>
	/// A probe result is reused for five seconds; after that the next CanWriteRelated call removes
	/// it and probes again.
	/// </summary>
	private static readonly TimeSpan CanWriteRelatedCacheTtl = TimeSpan.FromSeconds(5);

	/// <summary>
	/// Extensions treated as already compressed, compared ignoring case; a match skips the content
	/// probe and disables compression.
	/// </summary>
	private static readonly string[] KnownCompressedExtensions =
		[
			".jpg", ".bz2", ".jpeg", ".png", ".svgz", ".mp3", ".m4a", ".ogg", ".avi", ".mov", ".mp4", ".m4v", ".mpg", ".mpeg", ".ogv",
			".7z", ".zip", ".gz", ".xz", ".zst", ".zstd", ".bz2", ".tgz", ".rar", ".jar", ".war", ".webm", ".webp", ".docx", ".pptx", ".xlsx",
		];

	/// <summary>
	/// Middle has the value of Start and End together, so HasFlag(Start) and HasFlag(End) are both
	/// true for it; Path and Word are extra bits combined with one of these.
	/// </summary>
	[Flags]
	private enum EllipsisFormat
	{
		None = 0,
		End = 1,
		Start = 2,
		Middle = 3,
		Path = 4,
		Word = 8,
	}

	/// <summary>
	/// Emits once on subscribe, then once per matching PropertyChanged event, delivered on the
	/// main-thread scheduler; with no names given, every property change matches.
	/// </summary>
	public static IObservable<RxVoid> ObserveAny(this INotifyPropertyChanged source, params string[] propertyNames) =>
		PropertyChanges(source, propertyNames).ObserveOn(RxSchedulers.MainThreadScheduler);

	/// <summary>
	/// Same signal as ObserveAny but delivered on whatever thread raised the event.
	/// </summary>
	public static IObservable<RxVoid> ObserveAnySync(this INotifyPropertyChanged source, params string[] propertyNames) =>
		PropertyChanges(source, propertyNames);

	/// <summary>
	/// Attaches to PropertyChanged on subscribe and detaches on dispose; the leading StartWith
	/// value lets callers compute an initial state without waiting for a change.
	/// </summary>
	private static IObservable<RxVoid> PropertyChanges(this INotifyPropertyChanged source, string[] propertyNames) =>
		Signal.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
			h => source.PropertyChanged += h,
			h => source.PropertyChanged -= h)
		.Where(e => propertyNames.Length == 0 || Array.IndexOf(propertyNames, e.EventArgs.PropertyName) >= 0)
		.Select(_ => RxVoid.Default)
		.StartWith(RxVoid.Default);

	/// <summary>
	/// Fires on subscribe, on every collection change and on every matching property change of any
	/// item currently in the collection.
	/// </summary>
	public static IObservable<RxVoid> ObserveAnyItem<T>(this ObservableCollection<T> collection, params string[] propertyNames)
		where T : INotifyPropertyChanged
	{
		var merged = CollectionChanges(collection)
			.Select(_ => RxVoid.Default)
			.StartWith(RxVoid.Default);

		// Each collection change builds a fresh merge over the current items that replaces the
		// previous one via SwitchTo, disposing the old item subscriptions; Skip(1) drops each
		// item's own starting value so resubscribing does not fire once per item.
		return merged.Merge(
			merged.Select(_ => Signal.Merge(collection.Select(item => item.ObserveAnySync(propertyNames).Skip(1)))).SwitchTo());
	}

	/// <summary>
	/// Emits once on subscribe and then only for Add actions; removals, moves, replaces and resets
	/// are filtered out.
	/// </summary>
	public static IObservable<RxVoid> ObserveAdded(this INotifyCollectionChanged collection) =>
		CollectionChanges(collection)
			.Where(e => e.Action == NotifyCollectionChangedAction.Add)
			.Select(_ => RxVoid.Default)
			.StartWith(RxVoid.Default);

	private static IObservable<NotifyCollectionChangedEventArgs> CollectionChanges(this INotifyCollectionChanged collection) =>
		Signal.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
			h => collection.CollectionChanged += h,
			h => collection.CollectionChanged -= h)
		.Select(e => e.EventArgs);

	/// <summary>
	/// Adds items one by one, so CollectionChanged is raised once per item rather than once for the
	/// batch.
	/// </summary>
	public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
	{
		foreach (var item in items)
		{
			collection.Add(item);
		}
	}

	/// <summary>
	/// The first element is the executable and the rest become separate arguments; the Process
	/// object is disposed right away without waiting for the new process.
	/// </summary>
	public static void StartNewInstance(this string[] commandLine)
	{
		var processStartInfo = new ProcessStartInfo(commandLine[0], commandLine.Skip(1));
		Process.Start(processStartInfo)?.Dispose();
	}

	/// <summary>
	/// Only the CLI-tool-not-found case counts as fatal here.
	/// </summary>
	public static bool IsFatalException(this Exception exception) => exception.IsCliToolNotFoundException(out _);

	/// <summary>
	/// Searches recursively: an XfException with the CliToolNotFound exit code matches directly, an
	/// AggregateException yields its first matching inner exception, and any other exception is
	/// checked through its InnerException chain.
	/// </summary>
	public static bool IsCliToolNotFoundException(this Exception exception, [NotNullWhen(true)] out XfException? xfException)
	{
		xfException =
			exception switch
			{
				XfException x when x.ExitCode == (int)ExitCode.CliToolNotFound => x,
				AggregateException a => a.InnerExceptions.Select(inner => inner.IsCliToolNotFoundException(out var found) ? found : null).FirstOrDefault(found => found != null),
				_ => exception?.InnerException != null && exception.InnerException.IsCliToolNotFoundException(out var found) ? found : null,
			};

		return xfException != null;
	}

	/// <summary>
	/// Appends a blank line and then up to ten shortened paths, one per line; for 12 files the
	/// tenth path is followed by a line holding only "…". An empty list returns the text unchanged.
	/// </summary>
	public static string AppendPaths(this string text, IEnumerable<string> files, int maxLength = 75)
	{
		var paths = files as string[] ?? files.ToArray();
		return paths.Length == 0
			? text
			: text +
				"\n" +
				$"\n{string.Join("\n", paths.Take(10).Select(f => f.PathEllipsis(maxLength)))}{(paths.Skip(10).Any() ? "\n…" : string.Empty)}";
	}

	public static string? ToNullIfEmpty(this string text) => text.Length > 0 ? text : null;

	/// <summary>
	/// Removes every whitespace run anywhere in the text, not only at the ends; null becomes an
	/// empty string.
	/// </summary>
	public static string AllTrim(this string text)
	{
		text ??= string.Empty;
		return WhiteSpaceRegex().Replace(text, string.Empty);
	}

	/// <summary>
	/// A positive value is kept; otherwise the AVALONIA_GLOBAL_SCALE_FACTOR environment variable is
	/// parsed with invariant culture, and 1 is used when it is missing or unparsable.
	/// </summary>
	public static double GetScaleFactorOrDefault(this double scaleFactor) =>
		scaleFactor > 0
			? scaleFactor
			: double.TryParse(
				Environment.GetEnvironmentVariable("AVALONIA_GLOBAL_SCALE_FACTOR"), CultureInfo.InvariantCulture, out var scale)
				? scale
				: 1;

	/// <summary>
	/// Builds SDK credentials from the user's password and the full name of their key pair.
	/// </summary>
	public static XfCredentials ToXfCredentials(this UserCredentials userCredentials)
	{
		var credentials = new XfCredentials();
		credentials.AddPassword(userCredentials.Password);
		credentials.AddKeyPairFullName(userCredentials.KeyPair.FullName);
		return credentials;
	}

	/// <summary>
	/// Merges passwords, key pair names and public key e-mails from other into credentials.
	/// </summary>
	public static void Add(this XfCredentials credentials, XfCredentials other)
	{
		credentials.AddPasswords(other.Passwords);
		credentials.AddKeyPairFullNames(other.KeyPairFullNames);
		credentials.AddPublicKeyEmails(other.PublicKeyEmails);
	}

	/// <summary>
	/// Starts from the encryption credentials and adds every saved extra password plus the user's
	/// private keys, so decryption can use more than encryption does.
	/// </summary>
	public static async Task<XfCredentials> DecryptionXfCredentialsAsync(this IUser user)
	{
		var credentials = await user.EncryptionXfCredentialsAsync();

		credentials.AddPasswords((await user.ExtraCredentialsAsync()).Value.Passwords.Select(p => p.Password));
		credentials.AddPrivateKeysFullNames([user.Data.PrivateKeys.FullName]);

		return credentials;
	}

	public static Task<XfCredentials> EncryptionXfCredentialsAsync(this IUser user)
	{
		var credentials = new XfCredentials();
		credentials.AddPassword(user.Credentials.Password);
		credentials.AddKeyPairFullName(user.Credentials.KeyPair.FullName);
		return Task.FromResult(credentials);
	}

	/// <summary>
	/// Returns credentials holding only the given password; when save is true the password is also
	/// recorded in the user's extra credentials.
	/// </summary>
	public static async Task<XfCredentials> UseExtraSharingPasswordAsync(this IUser user, string password, bool save)
	{
		var credentials = new XfCredentials();
		credentials.AddPasswords([password]);
		if (save)
		{
			await using var edit = (await user.ExtraCredentialsAsync()).BeginEdit();
			// A password that is already stored is not added again, so repeated shares do not
			// create duplicates; LastSharePassword is updated either way.
			if (edit.Value.Passwords.All(p => p.Password != password))
			{
				edit.Value.Passwords.Add(
					new PasswordUsage
					{
						Password = password,
					});
			}

			edit.Value.LastSharePassword = password;
		}

		return credentials;
	}

	/// <summary>
	/// Formats with invariant culture so numbers in generated names do not depend on the user's
	/// locale.
	/// </summary>
	private static string Invariant(this string format, params object[] args) =>
		string.Format(CultureInfo.InvariantCulture, format, args);

	/// <summary>
	/// Tells whether a new file can be created in the folder of path, or in path itself when it is
	/// a directory. Example: two calls for files in the same folder within five seconds probe the
	/// disk once; forceRefresh probes again and replaces the cached entry.
	/// </summary>
	public static bool CanWriteRelated(this string path, IModelPlatform platform, bool forceRefresh = false)
	{
		var now = DateTimeOffset.UtcNow;
		RemoveExpired(now);

		var directory = path.ToDirectoryInfo().FullName;
		if (!forceRefresh && CanWriteRelatedCache.TryGetValue(directory, out var cached))
		{
			return cached.Value;
		}

		var value = ProbeWriteInDirectory(platform, directory);
		// Stores the result with an expiry of now plus the TTL, overwriting any existing entry for
		// the directory.
		_ = CanWriteRelatedCache[directory] = new CacheEntry(value, now.Add(CanWriteRelatedCacheTtl));
		return value;
	}

	/// <summary>
	/// An existing directory is used as is; anything else, including a file that does not exist
	/// yet, maps to its parent folder.
	/// </summary>
	private static DirectoryInfo ToDirectoryInfo(this string path) =>
		Directory.Exists(path) ? new DirectoryInfo(path) : new DirectoryInfo(Path.GetDirectoryName(path) ?? string.Empty);

	/// <summary>
	/// Checks writability by actually creating a file, which reflects permissions, read-only media
	/// and locks that attribute checks would miss.
	/// </summary>
	private static bool ProbeWriteInDirectory(IModelPlatform platform, string directory)
	{
		string testPath;
		do
		{
			// TestNameFormat is a format string whose first placeholder receives a random name;
			// the loop retries until the name is unused in the folder.
			var testName = platform.TestNameFormat.Invariant(Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
			testPath = Path.Combine(directory, testName);
		}
		while (File.Exists(testPath));

		try
		{
			// CreateNew fails if the file appeared meanwhile, so an existing file is never opened
			// or truncated by the probe.
			using (new FileStream(testPath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
			{
			}

			return true;
		}
		catch
		{
			// Any failure, whether from permissions, I/O or the path, counts as not writable.
			return false;
		}
		finally
		{
			// Removes the probe file whether creation succeeded or not.
			if (File.Exists(testPath))
			{
				File.Delete(testPath);
			}
		}
	}

	/// <summary>
	/// Runs on each CanWriteRelated call so the cache holds only entries within their lifetime;
	/// TryRemove tolerates another thread having removed the entry first.
	/// </summary>
	private static void RemoveExpired(DateTimeOffset now)
	{
		foreach (var entry in CanWriteRelatedCache)
		{
			if (entry.Value.ExpiresAt <= now)
			{
				_ = CanWriteRelatedCache.TryRemove(entry.Key, out _);
			}
		}
	}

	/// <summary>
	/// Returns true when the file cannot be opened for exclusive read/write, for example because
	/// another process holds it; the read-only attribute is cleared first so that it alone does not
	/// make the file count as locked.
	/// </summary>
	public static bool IsLockedUnwritable(this FileInfo file)
	{
		file.Refresh();
		var originalReadOnly = file.IsReadOnly;
		try
		{
			if (originalReadOnly)
			{
				file.IsReadOnly = false;
			}

			using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
			{
			}

			return false;
		}
		catch (IOException)
		{
			return true;
		}
		catch (UnauthorizedAccessException)
		{
			return true;
		}
		finally
		{
			// Restores the read-only attribute on every path, including when the open failed.
			if (originalReadOnly)
			{
				file.IsReadOnly = true;
			}

			// Refreshes so later reads of Exists, Length or IsReadOnly on this FileInfo see
			// current values.
			file.Refresh();
		}
	}

	/// <summary>
	/// Returns <see langword="false"/> when any precondition for overwriting <paramref name="fileInfo"/> fails
	/// (directory, unwritable folder, target read-only, target exclusively locked); <see langword="true"/> means
	/// proceed.
	/// Precondition precedence:
	/// 1. Directory → false.
	/// 2. <see cref="CanWriteRelated"/> fails (cached folder probe) → false.
	/// 3. File does not exist → true (new-file output).
	/// 4. <see cref="FileInfo.IsReadOnly"/> → false.
	/// 5. Opens exclusively for read/write → true; any <see cref="IOException"/> /
	///    <see cref="UnauthorizedAccessException"/> → false.
	/// </summary>
	internal static bool CanOverwrite(this FileInfo fileInfo, IModelPlatform platform, bool forceRefresh = false) =>
		!Directory.Exists(fileInfo.FullName) &&
		fileInfo.FullName.CanWriteRelated(platform, forceRefresh) &&
		(!fileInfo.Exists || (!fileInfo.IsReadOnly && !fileInfo.IsLockedUnwritable()));

	/// <summary>
	/// Decides what the re-encrypt phase should do with one <see cref="OpenFile"/>.
	/// Denial precedence: file missing → <see cref="ReEncryptAction.NonExisting"/>;
	/// file locked / unwritable or open in this process → <see cref="ReEncryptAction.Locked"/>;
	/// decrypted copy read-only or with the recorded length and write time →
	/// <see cref="ReEncryptAction.WipeOnly"/>; otherwise <see cref="ReEncryptAction.ReEncrypt"/>.
	/// </summary>
	internal static ReEncryptAction ToReEncryptAction(this FileInfo file, OpenFile of, IOpenFilesCache openFilesCache)
	{
		if (!file.Exists)
		{
			return ReEncryptAction.NonExisting;
		}

		if (file.IsLockedUnwritable() || openFilesCache.IsOpenInProcess(of.DecryptedFullName))
		{
			return ReEncryptAction.Locked;
		}

		return file.IsReadOnly || file.IsDecryptedUnmodified(of) ? ReEncryptAction.WipeOnly : ReEncryptAction.ReEncrypt;
	}

	/// <summary>
	/// Refreshes first so cached metadata is not compared; length and UTC last write time must both
	/// equal the recorded values, so a change that keeps the length but touches the write time
	/// counts as modified.
	/// </summary>
	public static bool IsDecryptedUnmodified(this FileInfo file, OpenFile openFile)
	{
		file.Refresh();
		if (file.Length != openFile.DecryptedLength)
		{
			return false;
		}

		if (file.LastWriteTimeUtc != openFile.DecryptedLastWriteTimeUtc)
		{
			return false;
		}

		return true;
	}

	/// <inheritdoc cref="IXfApiFactory.Create(bool?,CancellationToken)" />
	public static IXfApi Create(this IXfApiFactory factory) => factory.Create(null, CancellationToken.None);

	/// <inheritdoc cref="IXfApiFactory.Create(bool?,CancellationToken)" />
	public static IXfApi Create(this IXfApiFactory factory, CancellationToken cancellationToken) => factory.Create(null, cancellationToken);

	/// <summary>
	/// Converts an Ez-level <see cref="OpenFile"/> into the SDK's <see cref="XfFilePair"/>.
	/// The Ez-only fields on <see cref="OpenFile"/> (<see cref="OpenFile.DecryptedLength"/>,
	/// <see cref="OpenFile.DecryptedLastWriteTimeUtc"/>) are not passed on; the SDK gets the paths,
	/// the original name and the compression hint.
	/// </summary>
	public static XfFilePair ToXfFilePair(this OpenFile openFile) =>
		new(openFile.DecryptedFullName, openFile.EncryptedFullName, openFile.OriginalName, openFile.DecryptedFullName.CompressBeforeEncrypt());

	// Streaming compressibility probe. Reads a contiguous sample (size-tiered) and
	// runs it through raw DEFLATE; declares compressible iff compressed/original < 0.9.
	private static bool IsCompressibleHeuristic(string path)
	{
		// Opened with FileShare.Read so other readers are not blocked during the probe.
		using var src = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		if (!src.CanSeek || src.Length < 0x4000)
		{
			return false; // non-seekable input or files under 16 KB are not worth probing
		}

		// The window lies fully inside the file because the size is capped at the length and
		// centred.
		var (sampleSize, position) = CompressionSample(src);

		var buf = new byte[sampleSize];
		src.Position = position;
		var read = 0;
		// Read may return fewer bytes than asked, so this loops until the buffer is full.
		while (read < buf.Length)
		{
			read += src.Read(buf, read, buf.Length - read);
		}

		using var sampleStream = new MemoryStream(buf, 0, read);
		using var compressStream = new MemoryStream(buf.Length);
		using (var deflate = new DeflateStream(compressStream, CompressionLevel.Optimal, leaveOpen: true))
		{
			sampleStream.CopyTo(deflate);
		}

		// Integer percentage of compressed over sample size. Example: a 65,536-byte sample
		// deflating to 60,000 bytes gives 6,000,000 / 65,536 = 91, so not compressible; deflating
		// to 50,000 gives 76, so compressible.
		return (compressStream.Length * 100) / sampleStream.Length < 90;
	}

	// Picks a sample size based on file size, capped at the file length, and centres the
	// read window in the file.
	//   < 64 KB          → 32 KB sample
	//   < 1 MB           → 64 KB sample
	//   < 10 MB          → 128 KB sample
	//   < 100 MB         → 256 KB sample
	//   otherwise        → 1 MB sample
	internal static (int SampleSize, long Position) CompressionSample(Stream stream)
	{
		// Example: a 20,000-byte stream caps the 32 KB sample to 20,000 and centres it at 10,000 −
		// 10,000 = 0, reading the whole stream; a 200 MB stream reads 1 MB starting 512 KB before
		// its midpoint.
		if (stream.Length < 0x10000)
		{
			return Centered(Capped(32 * 1024));
		}

		if (stream.Length < 0x100000)
		{
			return Centered(Capped(64 * 1024));
		}

		if (stream.Length < 0xA00000)
		{
			return Centered(Capped(128 * 1024));
		}

		if (stream.Length < 0x6400000)
		{
			return Centered(Capped(256 * 1024));
		}

		return Centered(Capped(1024 * 1024));

		int Capped(int size) => (int)Math.Min(size, stream.Length);

		(int SampleSize, long Position) Centered(int size) => (size, (stream.Length / 2) - (size / 2));
	}

	// Extension fast-path, then a content probe.
	public static bool CompressBeforeEncrypt(this string path)
	{
		// Path.GetExtension includes the dot, matching the list entries; a known extension returns
		// false without opening the file.
		var ext = Path.GetExtension(path);
		if (KnownCompressedExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase))
		{
			return false;
		}

		return IsCompressibleHeuristic(path);
	}

	/// <summary>
	/// The key is the current UTC hour, so the output for one e-mail changes hourly. The e-mail's
	/// UTF-8 bytes are XORed with the SHA-256 of e-mail plus hour, repeating its 32 bytes, and both
	/// the result and the hash are returned as URL-safe Base64 without padding.
	/// </summary>
	private static (string Base64, string HashBase64) HashAndObfuscateTrialEmail(string c)
	{
		var key = DateTime.UtcNow.ToString("yyyy-MM-dd-HH");
		var keyedInfo = c + key;
		var emailBytes = Encoding.UTF8.GetBytes(c);
		var entropyBytes = SHA256.HashData(Encoding.UTF8.GetBytes(keyedInfo));
		var obfuscatedBytes = new byte[emailBytes.Length];

		for (var i = 0; i < emailBytes.Length; i++)
		{
			obfuscatedBytes[i] = (byte)(emailBytes[i] ^ entropyBytes[i % entropyBytes.Length]);
		}

		var eBase64 = Convert.ToBase64String(obfuscatedBytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
		var hBase64 = Convert.ToBase64String(entropyBytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');

		return (eBase64, hBase64);
	}

	/// <summary>
	/// c is a format string: its first placeholder receives the XORed e-mail and its second the
	/// hash, both derived from the user's key pair e-mail.
	/// </summary>
	public static string ObfuscateTrialUrl(this string c, IUser d)
	{
		var (eBase64, hBase64) = HashAndObfuscateTrialEmail(d.Credentials.KeyPair.Email);
		return string.Format(
			CultureInfo.InvariantCulture,
			c,
			eBase64,
			hBase64);
	}

	/// <summary>
	/// Example: "app" with instance scope "x" becomes "app-x"; an empty scope leaves the name
	/// unchanged.
	/// </summary>
	public static string WithInstanceScope(this string name, IEzAppContext appContext, char separator = '-') =>
		appContext.InstanceScope.Length > 0 ? $"{name}{separator}{appContext.InstanceScope}" : name;

	public static bool IsPortable(this IAppLocation location) => location.PortableFolderPath.Length > 0;

	/// <summary>
	/// Probes by trying to take the sign-in; if that succeeds it is released at once and the result
	/// is false, otherwise the sign-in is already held.
	/// </summary>
	public static async Task<bool> IsUserAlreadySignedInAsync(this ISystemGlobal systemGlobal, IUser user)
	{
		if (await systemGlobal.AcquireSignInAsync(user))
		{
			await systemGlobal.ReleaseSignInAsync();
			return false;
		}

		return true;
	}

	/// <summary>
	/// Lazily keeps only paths that exist as files of length zero; directories and missing paths
	/// are dropped.
	/// </summary>
	public static IEnumerable<string> ZeroLength(this IEnumerable<string> paths) =>
		paths.Where(f => File.Exists(f) && new FileInfo(f).Length == 0);

	public static bool HasSingleExistingEncryptedFile(this string[] paths) =>
		paths.Length == 1 && paths[0].IsExistingEncryptedFile();

	public static bool IsExistingEncryptedFile(this string path) =>
		path.IsEncrypted() && File.Exists(path);

	/// <summary>
	/// Writes the set flags as comma-separated names, skipping None; no flags gives null, which
	/// clears the stored setting.
	/// </summary>
	public static string? Stringify(this DontShowAgain flags) =>
		flags == DontShowAgain.None
			? null
			: string.Join(",", Enum.GetValues<DontShowAgain>().Where(f => f != DontShowAgain.None && flags.HasFlag(f)).Select(f => f.ToString()));

	/// <summary>
	/// Inverse of Stringify: null gives None, and parts that are not flag names are ignored rather
	/// than failing.
	/// </summary>
	public static DontShowAgain Parse(this string text) =>
		text == null
			? DontShowAgain.None
			: text.Split(',').Aggregate(DontShowAgain.None, (current, part) => Enum.TryParse<DontShowAgain>(part, out var flag) ? current | flag : current);

	/// <summary>
	/// Clears only the given flag and writes back, so other dismissed prompts stay dismissed.
	/// </summary>
	public static void SetShowAgain(this UserSettings settings, DontShowAgain flag)
	{
		var flags = settings.DontShowAgain.Parse();
		flags &= ~flag;
		settings.DontShowAgain = flags.Stringify();
	}

	public static bool ShouldShow(this UserSettings settings, DontShowAgain flag) => !settings.DontShowAgain.Parse().HasFlag(flag);

	/// <summary>
	/// Returns one name per user in input order. When all names differ they are returned as is;
	/// otherwise each duplicate gets its one-based rank by local user id. Example: A (id 7), B (id
	/// 3), A (id 2) gives "A (2)", "B", "A (1)".
	/// </summary>
	public static async Task<IList<string>> DisambiguateDisplayNamesAsync(this IList<IUser> users)
	{
		var temp = new List<(string Name, int Id)>();
		foreach (var user in users)
		{
			var data = (await user.Data.SettingsAsync()).Value;
			var name = data.UserDisplayName;
			if (name.Length == 0)
			{
				// No display name, fall back to the e-mail of the first key pair.
				name = user.Data.EncryptedKeyPairs.First().Email;
			}

			temp.Add((name, data.LocalUserId));
		}

		// Distinct keeps first-occurrence order, so when its count equals the user count it lines
		// up with the input.
		var distinct = temp.Select(s => s.Name).Distinct().ToList();
		if (distinct.Count == users.Count)
		{
			return distinct;
		}

		distinct = [];
		foreach ((var name, var id) in temp)
		{
			var items = temp.Where(s => s.Name == name).OrderBy(s => s.Id).ToList();
			if (items.Count == 1)
			{
				// Unique name, keep as-is
				distinct.Add(name);
				continue;
			}

			// Duplicate name, append its one-based position among the duplicates ordered by local user id
			var index = items.FindIndex(s => s.Id == id);
			distinct.Add($"{name} ({index + 1})");
		}

		return distinct;
	}

	public static string[] RecurseFolder(this string folder) => new[] { folder }.RecurseFolders();

	/// <summary>
	/// Paths that are not existing directories, including missing ones, pass through unchanged;
	/// directories expand to all files beneath them.
	/// </summary>
	public static string[] RecurseFolders(this IEnumerable<string> folders)
	{
		var paths = new List<string>();
		foreach (var folder in folders)
		{
			if (!Directory.Exists(folder))
			{
				paths.Add(folder);
				continue;
			}

			// Hidden, system, temporary and reparse-point entries are skipped, so linked folders
			// are not traversed, and unreadable subfolders are ignored instead of throwing.
			paths.AddRange(
				Directory.GetFiles(
					folder,
					"*",
					new EnumerationOptions
					{
						AttributesToSkip = FileAttributes.System | FileAttributes.Hidden | FileAttributes.Temporary | FileAttributes.ReparsePoint,
						RecurseSubdirectories = true,
						ReturnSpecialDirectories = false,
						IgnoreInaccessible = true,
					}));
		}

		return paths.ToArray();
	}

	/// <summary>
	/// Replaces each character listed by Path.GetInvalidPathChars with '-', keeping the length; all
	/// other characters, including separators, stay.
	/// </summary>
	public static string SafePathName(this string name)
	{
		var invalidChars = Path.GetInvalidPathChars();
		var builder = new StringBuilder();
		foreach (var ch in name)
		{
			builder.Append(invalidChars.Contains(ch) ? '-' : ch);
		}

		return builder.ToString();
	}

	public static DirectoryInfo Combine(this DirectoryInfo directory, string name) => new(Path.Combine(directory.FullName, name));

	/// <summary>
	/// All four must be set: non-empty serial number, slot and encrypted password, and a defined
	/// mode.
	/// </summary>
	public static bool IsFullyConfigured(this YubiKeyData yubiKey) =>
		yubiKey.SerialNumber.Length > 0 && yubiKey.Slot.Length > 0 && yubiKey.Mode != ProtectionMode.Undefined && yubiKey.EncryptedPassword.Length > 0;

	public static ProtectionParameters ToProtectionParameters(this YubiKeyData yubiKey)
	{
		return new ProtectionParameters(yubiKey.SerialNumber, yubiKey.Slot, yubiKey.Mode);
	}

	/// <summary>
	/// File names of results that did not succeed, in input order.
	/// </summary>
	public static string[] Failed(this XfFileResult[] results) =>
		results.Where(r => !r.Success).Select(r => r.FileName).ToArray();

	/// <summary>
	/// The first pass shortens only the folder part, keeping root and file name; when the result
	/// still exceeds maxLength, for example with a long file name, the second pass trims from the
	/// front.
	/// </summary>
	public static string PathEllipsis(this string path, int maxLength) =>
		Ellipsis(Ellipsis(path, maxLength, EllipsisFormat.Start | EllipsisFormat.Path), maxLength, EllipsisFormat.Start);

	/// <summary>
	/// Binary search over how many characters of path to keep: delta halves each round, width tries
	/// the kept count plus delta, and the count grows only when the candidate fits. Example with
	/// Start, no Path, "abcdefghij" and maxLength 5: keeping 5 gives "…fghij" (rejected), 3 gives
	/// "…hij", 5 again rejected, 4 gives "…ghij", the result.
	/// </summary>
	private static string Ellipsis(string text, int maxLength, EllipsisFormat format)
	{
		// Without Start or End there is nothing to cut, so the text is returned unchanged.
		if (!format.HasFlag(EllipsisFormat.Start) && !format.HasFlag(EllipsisFormat.End))
		{
			return text;
		}

		if (text.Length <= maxLength)
		{
			return text;
		}

		var root = string.Empty;
		var path = text;
		var file = string.Empty;
		// With Path only the directory part between root and file name is shortened; root and file
		// name are recombined around it.
		if (format.HasFlag(EllipsisFormat.Path))
		{
			root = Path.GetPathRoot(text) ?? string.Empty;
			path = Path.GetDirectoryName(text)?[root.Length..] ?? string.Empty;
			file = Path.GetFileName(text);
		}

		var ellipsisEdges = 0;
		var ellipsized = text;
		var delta = path.Length;
		while (delta > 1)
		{
			delta -= delta / 2;

			var width = ellipsisEdges + delta;
			var start = path.Length;
			var end = 0;

			// Candidates longer than the part itself are skipped.
			if (width <= path.Length)
			{
				// For Middle the kept characters are split between head and tail, the head getting
				// the extra one when width is odd.
				if (format.HasFlag(EllipsisFormat.Middle))
				{
					start -= width / 2;
					end = width - (width / 2);
				}
				else
				{
					if (format.HasFlag(EllipsisFormat.Start))
					{
						start -= width;
					}

					if (format.HasFlag(EllipsisFormat.End))
					{
						end = width;
					}
				}

				// Word moves each cut point to a word boundary, dropping the partial word at the
				// cut.
				if (format.HasFlag(EllipsisFormat.Word))
				{
					if (format.HasFlag(EllipsisFormat.End))
					{
						end -= PrevWord.Match(path, 0, end).Length;
					}

					if (format.HasFlag(EllipsisFormat.Start))
					{
						start += NextWord.Match(path, start).Length;
					}
				}

				var frag = string.Concat(
					path.AsSpan()[..end],
					"…".AsSpan(),
					path.AsSpan()[start..]);

				if (format.HasFlag(EllipsisFormat.Path))
				{
					frag = Path.Combine(Path.Combine(root, frag), file);
				}

				if (frag.Length <= maxLength)
				{
					ellipsisEdges += delta;
					ellipsized = frag;
				}
			}
		}

		// Nothing fitted: plain text becomes "…" alone, and a path falls back to root, "…" and
		// file name, then to "…" and file name when that is still too long.
		if (ellipsisEdges == 0)
		{
			if (!format.HasFlag(EllipsisFormat.Path))
			{
				return "…";
			}

			// A bare file name has nothing to shorten and is returned whole.
			if ((root.Length == 0) && (path.Length == 0))
			{
				return file;
			}

			ellipsized = Path.Combine(Path.Combine(root, "…"), file);
			if (ellipsized.Length > maxLength)
			{
				ellipsized = Path.Combine("…", file);
			}
		}

		return ellipsized;
	}

	// regex used to find the last word, with the non-word characters before it, at the end of a string
	[GeneratedRegex(@"\W*\w*$")]
	private static partial Regex PrevWordRegex();

	// regex used to find the first word, with the non-word characters after it, in a string
	[GeneratedRegex(@"\w*\W*")]
	private static partial Regex NextWordRegex();

	[GeneratedRegex(@"\s+")]
	private static partial Regex WhiteSpaceRegex();

	/// <summary>
	/// Cached instances of the generated regexes used by the Word option.
	/// </summary>
	private static readonly Regex PrevWord = PrevWordRegex();
	private static readonly Regex NextWord = NextWordRegex();

	/// <summary>
	/// The expiry is absolute and is compared against the time of each later CanWriteRelated call.
	/// </summary>
	private sealed record CacheEntry(bool Value, DateTimeOffset ExpiresAt);
}
