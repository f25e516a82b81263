/// <summary>
/// The scenes for the mushroom and water levels and the props.
/// </summary>
public static class PropScenes
{
    public static void Register()
    {
    }
}
