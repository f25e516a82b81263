/// <summary>
/// The scenes for the level editor and the custom level.
/// </summary>
public static class EditorScenes
{
    public static void Register()
    {
    }
}
