/// <summary>
/// The scenes for one level of each kind.
/// </summary>
public static class LevelKindScenes
{
    public static void Register()
    {
    }
}
