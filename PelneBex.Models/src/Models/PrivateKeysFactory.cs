using PelneBex.Models.Abstractions;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.Models;

internal class PrivateKeysFactory(IXfApiFactory xfApiFactory) : IPrivateKeysFactory
{
    public IPrivateKeys Create(IUser user, string invariantFolderPath)
    {
        return new Operations.PrivateKeys(_xfApiFactory, user, invariantFolderPath);
    }

    private readonly IXfApiFactory _xfApiFactory = xfApiFactory;
}
