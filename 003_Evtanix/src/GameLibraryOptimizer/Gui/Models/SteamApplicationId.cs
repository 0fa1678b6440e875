namespace Evtanix.GameLibraryOptimizer.Gui.Models
{
    /// <summary>
    /// A Steam app id, e.g. 440. Two ids with the same number are equal.
    /// </summary>
    internal class SteamApplicationId : ApplicationId
    {
        public int Id { get; }

        public SteamApplicationId(int Id)
        {
            this.Id = Id;
        }

        public override bool Equals(object obj) => obj is SteamApplicationId other && other.Id == Id;

        public override int GetHashCode() => Id;

        public override string ToString() => Id.ToString();
    }
}
