public partial class Player
{
    /// <summary>
    /// Ward skill that places the wind ward prefab, with all behavior left to BaseWardState.
    /// </summary>
    public class UseWindWard : BaseWardState
    {
        public static new string staticID = "UseWindWard";

        public UseWindWard(FSM newFSM, Player newPlayer)
        : base(staticID, newFSM, newPlayer)
        {
            wardPrefab = WindWard.Prefab;
        }
    }
}
