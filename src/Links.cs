/// <summary>
/// Addresses the menus open. They are placeholders on the studio's links domain.
/// </summary>
public static class Links
{
    /// <summary>
    /// The game's store page, where the player rates it.
    /// </summary>
    public static string RateGame()
    {
        return "http://links.studio.example/gck/rate";
    }

    /// <summary>
    /// The page of the studio's other games, shown in the more-games web view.
    /// </summary>
    public static string MoreGames()
    {
        return "http://links.studio.example/gck/moregames";
    }
}
