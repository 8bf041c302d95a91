using Gardavex.Common.Abstractions;

namespace Gardavex.Common.Implementation;

/// <summary>
/// A live value and the function that persists it. The value may be changed at any time; an edit scope saves
/// it when it differs from what was last loaded or persisted (compared as JSON), or when forced.
/// </summary>
public sealed class PersistentData<T> : IPersistentData<T>
{
    private readonly Func<T, Task<string>> persist;
    private string saved;

    public PersistentData(T value, Func<T, Task<string>> persist)
    {
        Value = value;
        this.persist = persist;
        saved = JsonFile.Serialize(value);
    }

    public T Value { get; }

    public IEditScope<T> BeginEdit() => new EditScope(this);

    private async Task SaveAsync(bool force)
    {
        if (!force && JsonFile.Serialize(Value) == saved)
        {
            return;
        }

        await persist(Value);
        // Taken after persisting, because persisting may change the value (e.g. its write time).
        saved = JsonFile.Serialize(Value);
    }

    private sealed class EditScope(PersistentData<T> owner) : IEditScope<T>
    {
        public T Value => owner.Value;

        public Task SaveAsync(bool force = false) => owner.SaveAsync(force);

        public async ValueTask DisposeAsync() => await owner.SaveAsync(force: false);
    }
}
