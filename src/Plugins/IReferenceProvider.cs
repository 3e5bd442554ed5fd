namespace WorldBuilder.Plugins
{
    /// <summary>
    /// Handed in by the program that loads this plug-in.
    /// </summary>
    public interface IReferenceProvider
    {
        IHopper HopperReference { get; }
    }

    /// <summary>
    /// Takes the world to another location.
    /// </summary>
    public interface IHopper
    {
        void ChangeLocation(string locationPath);
    }
}
