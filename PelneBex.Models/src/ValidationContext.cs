/*
 * Keeps validation messages per property name, each property's messages held as a set, and raises
 * ErrorsChanged only when a message is actually added or removed, so setting an existing message
 * or clearing an absent one stays silent.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models;


internal class ValidationContext : IValidationContext
{
    public IEnumerable<string> GetErrors(string propertyName)
    {
        if (!_errors.TryGetValue(propertyName, out var messages))
        {
            ICollection<string> empty = new List<string>();
            return empty;
        }
        return messages.Keys;
    }


    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;


    /// <summary>
    /// Properties whose messages were all cleared keep an empty inner set, so each set is checked
    /// for content rather than counting keys.
    /// </summary>
    public bool HasErrors => _errors.Values.Any(messages => !messages.IsEmpty);


    public void SetError(string propertyName, string message)
    {
        if (message.Length == 0)
        {
            return;
        }

        if (!_errors
            .GetOrAdd(propertyName, _ => new())
            .TryAdd(message, true))
        {
            return;
        }

        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }


    public void ClearError(string propertyName, string message)
    {
        if (!_errors.TryGetValue(propertyName, out var messages))
        {
            return;
        }

        if (!messages.TryRemove(message, out _))
        {
            return;
        }

        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }


    /// <summary>
    /// The inner dictionaries serve as sets: the key is the message and the bool value is never
    /// read.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> _errors = new();
}
