using Gardavex.Words.Model;

namespace Gardavex.Words.Abstractions;

public interface IValidation
{
    /// <summary>
    /// The estimated entropy of the password in bits.
    /// </summary>
    double Entropy(string password, Policy policy);
}
