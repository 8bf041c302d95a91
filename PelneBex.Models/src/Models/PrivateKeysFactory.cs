/*
 * Builds a private-keys object for a user and key path, passing on the tool factory given at
 * construction.
 */
using PelneBex.Models.Abstractions;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.Models;

internal class PrivateKeysFactory(IXfApiFactory xfApiFactory) : IPrivateKeysFactory
{
    public IPrivateKeys Create(IUser user, string privateKeysPath)
    {
        return new Operations.PrivateKeys(_xfApiFactory, user, privateKeysPath);
    }

    private readonly IXfApiFactory _xfApiFactory = xfApiFactory;
}
