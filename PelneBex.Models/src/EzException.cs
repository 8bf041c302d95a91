/*
 * An exception that carries an EzStatus and an array copy of the affected file names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelneBex.Models;

internal class EzException(string message, EzStatus status, IEnumerable<string> files) : Exception(message)
{
    public EzStatus Status = status;
    public string[] Files = files.ToArray();
}
