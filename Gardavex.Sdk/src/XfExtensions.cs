/*
 * Wraps the IXfApi stream methods so they take single credentials, files or byte arrays. The file
 * variants buffer the clear data in a MemoryStream and dispose both streams when the call
 * finishes.
 */
using System.Threading.Tasks;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;

namespace Gardavex.Sdk;

public static class XfExtensions
{
	public static void AddPassword(this XfCredentials credentials, string password) => credentials.AddPasswords([password]);

	public static void AddKeyPairFullName(this XfCredentials credentials, string keyPairFullName) => credentials.AddKeyPairFullNames([keyPairFullName]);

	public static async Task<byte[]> DecryptFileAsync(this IXfApi xfApi, XfCredentials xfCredentials, string fileFullName) 
	{
		byte[]? bytes;
		await using var fileStream = File.OpenRead(fileFullName);
		await using var memoryStream = new MemoryStream();
		var originalFileName = await xfApi.DecryptFileAsync(xfCredentials, fileStream, memoryStream);
		// An empty original file name from decryption makes this return null instead of the
		// buffered bytes, despite the non-nullable return type.
		bytes = originalFileName.Length == 0 ? null : memoryStream.ToArray();
		return bytes!;
	}

	public static async Task<string> DecryptFileAsync(this IXfApi xfApi, XfCredentials xfCredentials, Stream inputStream, Stream outputStream)
	{
		return await xfApi.DecryptStreamAsync(xfCredentials, inputStream, outputStream);
	}

	public static async Task EncryptFileAsync(this IXfApi xfApi, XfCredentials xfCredentials, string originalFileName, byte[] clearBytes, string fileFullName)
	{
		await using var fileStream = File.OpenWrite(fileFullName);
		await using var memoryStream = new MemoryStream(clearBytes);
		await xfApi.EncryptFileAsync(xfCredentials, originalFileName, memoryStream, fileStream);
		// File.OpenWrite does not truncate an existing file, so cutting the file at the write
		// position drops leftover bytes; a 100-byte file overwritten with 60 bytes ends at 60.
		fileStream.SetLength(fileStream.Position);
	}

	public static async Task EncryptFileAsync(this IXfApi xfApi, XfCredentials xfCredentials, string originalFileName, Stream inputStream, Stream outputStream)
	{
		await xfApi.EncryptStreamAsync(xfCredentials, originalFileName, inputStream, outputStream);
	}
}
