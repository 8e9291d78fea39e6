/// <summary>
/// IFeatureProvider
/// </summary>
public interface IFeatureProvider
{
    Feature[] Features
    { get; }

    /// <summary>
    /// Returns the single Feature matching the given Items.Features type.
    /// </summary>
    Feature FindFeature(Items.Features type);
}
