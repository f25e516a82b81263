/// <summary>
/// The scenes for each world's match end scene.
/// </summary>
public static class MatchEndScenes
{
    public static void Register()
    {
    }
}
