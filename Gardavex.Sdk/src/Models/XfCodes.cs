namespace Gardavex.Sdk.Models;

/// <summary>
/// Operation codes shared by the SDK and the command-line tool; 0 is never used, since a line without opCode reads back as 0.
/// </summary>
public static class XfOpCode
{
	public const int FirstSplash = 1, CliVersion = 2, Password = 3, KeyPair = 4, PublicKey = 5, PrivateKeys = 6, PublicKeyEmail = 7;
	public const int Compress = 8, NoCompress = 9, AsciiArmor = 10, Overwrite = 11, Begin = 12, End = 13, EncryptLike = 14;
	public const int EncryptTo = 15, DecryptTo = 16, PreviewDecrypt = 17, DecryptFile = 18, WipeFile = 19, UpdatePrivateKeys = 20;
	public const int Slip39Split = 21, Slip39Combine = 22, CreateKeyPair = 23, EncryptKeyPair = 24, Progress = 25, Exit = 26;
}

/// <summary>
/// Item statuses carried in <see cref="XfMessage.Status"/> and exit codes the SDK compares with.
/// </summary>
public static class XfStatus
{
	public const int Success = 0, OperationCanceled = 12, UserCancelled = 75, Slip39NoCombination = 111;
}

/// <summary>
/// Exit codes of the command-line tool (and of the SDK for a cancelled run or a missing tool).
/// </summary>
public enum XfStatusCode
{
	Success = 0,
	FileFormatError = 6,
	Canceled = 12,
	CannotDelete = 15,
	CannotRead = 18,
	CannotWrite = 21,
	CliToolNotFound = 27,
	InvalidEmail = 63,
	InvalidArgument = 72,
	InvalidPassword = 75,
	NoPassword = 90,
	Slip39Error = 111,
	InternalError = 117,
}

/// <summary>
/// Detail of a <see cref="XfStatusCode.FileFormatError"/>.
/// </summary>
public enum XfSubStatusCode
{
	None,
	ZeroLength,
	NotEncrypted,
	Corrupt,
	ZeroLengthFile = ZeroLength,
	NotEncryptedFile = NotEncrypted,
}

public enum ExitCode
{
	CliToolNotFound = (int)XfStatusCode.CliToolNotFound,
}
