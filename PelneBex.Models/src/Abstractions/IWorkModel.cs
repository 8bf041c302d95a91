namespace PelneBex.Models.Abstractions;

/// <summary>
/// A model that has visual progress support.
/// </summary>
public interface IWorkModel
{
    /// <summary>
    /// Work done, in permille.
    /// </summary>
    public int PermilleWorkDone { get; set; }

    /// <summary>
    /// Ticker value changed as work progresses.
    /// </summary>
    public int WorkTicker { get; set; }
}
