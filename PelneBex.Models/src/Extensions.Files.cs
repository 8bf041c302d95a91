using System.Linq.Expressions;

namespace PelneBex.Models;

public static partial class Extensions
{
	/// <summary>
	/// An existing file whose header carries the encrypted-file magic.
	/// </summary>
	public static bool IsEncrypted(this string c) => File.Exists(c) && Operations.Transform.IsEncrypted(c);

	public static string[] Encrypted(this IEnumerable<string> c) => [.. c.Where(IsEncrypted)];

	public static string[] NotEncrypted(this IEnumerable<string> c) => [.. c.Where(f => !f.IsEncrypted())];

	/// <summary>
	/// The encrypted name in folder d (beside the source when d is empty): the extension's dot becomes
	/// a hyphen and .axx is appended, e.g. report.txt gives report-txt.axx.
	/// </summary>
	public static string ToEncryptedName(this string c, string d)
	{
		var name = Path.GetFileName(c);
		var extension = Path.GetExtension(name);
		var encryptedName = (extension.Length > 0 ? $"{Path.GetFileNameWithoutExtension(name)}-{extension[1..]}" : name) + ".axx";
		var folder = d.Length > 0 ? d : Path.GetDirectoryName(c) ?? string.Empty;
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
