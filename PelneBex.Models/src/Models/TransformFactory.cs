/*
 * Builds the object that performs transform operations for a user, giving it the factory's shared
 * file-open, name-generator and platform services.
 */
using System.Threading;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Operations;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.Models;

public class TransformFactory
{
    private IFileShellOpen _fileShellOpen;

    private RandomNameGenerator _randomNameGenerator;

    private IModelPlatform _platform;

    public TransformFactory(
        IFileShellOpen fileShellOpen,
        RandomNameGenerator randomNameGenerator,
        IModelPlatform platform
    )
    {
        _fileShellOpen = fileShellOpen;
        _randomNameGenerator = randomNameGenerator;
        _platform = platform;
    }

    public ITransform Create(IUser user, CancellationToken cancellationToken)
    {
        // Each call gets its own API instance bound to the caller's cancellation token.
        IXfApi api = ModelServices.New<IXfApiFactory>().Create(cancellationToken);
        return new Transform(api, user, _fileShellOpen, _randomNameGenerator, _platform);
    }
}
