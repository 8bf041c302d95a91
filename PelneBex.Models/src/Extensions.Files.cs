using System.Linq.Expressions;

namespace PelneBex.Models;

public static partial class Extensions
{
	/// <summary>
	/// An existing file whose header carries the encrypted-file magic.
	/// </summary>
	public static bool IsEncrypted(this string path) => File.Exists(path) && Operations.Transform.IsEncrypted(path);

	public static string[] Encrypted(this IEnumerable<string> paths) => [.. paths.Where(IsEncrypted)];

	public static string[] NotEncrypted(this IEnumerable<string> paths) => [.. paths.Where(f => !f.IsEncrypted())];

	/// <summary>
	/// The encrypted name in <paramref name="targetFolder"/> (beside the source when it is empty): the extension's dot becomes
	/// a hyphen and .axx is appended, e.g. report.txt gives report-txt.axx.
	/// </summary>
	public static string ToEncryptedName(this string path, string targetFolder)
	{
		var name = Path.GetFileName(path);
		var extension = Path.GetExtension(name);
		var encryptedName = (extension.Length > 0 ? $"{Path.GetFileNameWithoutExtension(name)}-{extension[1..]}" : name) + ".axx";
		var folder = targetFolder.Length > 0 ? targetFolder : Path.GetDirectoryName(path) ?? string.Empty;
		return Path.Combine(folder, encryptedName);
	}

	public static IObservable<RxVoid> ObserveAny<T>(this T source, params Expression<Func<T, object?>>[] properties) where T : INotifyPropertyChanged =>
		source.ObserveAny(properties.Select(MemberName).ToArray());

	public static IObservable<RxVoid> ObserveAnySync<T>(this T source, params Expression<Func<T, object?>>[] properties) where T : INotifyPropertyChanged =>
		source.ObserveAnySync(properties.Select(MemberName).ToArray());

	/// <summary>
	/// The property a lambda such as <c>vm => vm.Error</c> reads; a value type is boxed by a Convert node.
	/// </summary>
	private static string MemberName<T>(Expression<Func<T, object?>> property) =>
		((MemberExpression)(property.Body is UnaryExpression { NodeType: ExpressionType.Convert } u ? u.Operand : property.Body)).Member.Name;
}
