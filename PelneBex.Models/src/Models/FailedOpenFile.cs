/*
 * Pairs an open file with the error message from its failed handling.
 */
namespace PelneBex.Models.Models;

public sealed record FailedOpenFile(OpenFile File, string ErrorMessage);
