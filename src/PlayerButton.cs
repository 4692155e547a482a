namespace NsMinigolf
{
    /// <summary>
    /// Button slots of a player's Move, as Game._CreateInputMaps binds them: B is slot 1, the right
    /// shoulder and trigger slot 3, the left ones slot 4. Start is the B slot, since the pad's Start
    /// button is bound as a command that claims the pad (GameManager.OnStart), and the options hint
    /// tells the player that B opens the in-game menu.
    /// </summary>
    public enum PlayerButton
    {
        Start = 1,
        RightBumper = 3,
        LeftBumper = 4
    }
}
