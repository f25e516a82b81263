/*
 * Registers builders, by scene name, for the boot scenes and the menus. Menu makes each menu level
 * with a disabled level camera and a MenuItemSelector. Item adds a selectable item with its own
 * desaturated camera, border and title, and MainItem and OptionItem give an item its action and
 * extra labels. The prefab-store scene supplies level props and road pieces as simple block
 * prefabs.
 */
using UnityEngine;
using static Parts;

/// <summary>
/// The boot scenes and the menus: "splash", "prefab-store", "main-menu", "world-select", "options"
/// and "credits".
/// </summary>
public static class MenuScenes
{
    public static void Register()
    {
        Scenes.Add("splash", () =>
        {
            SceneSwitcher switcher = Add<SceneSwitcher>("Splash");
            // The splash hands over to the "main" scene.
            switcher.SwitchToScene = "main";
            Label("Title", switcher.transform, "A game about bicycles");
        });

        Scenes.Add("prefab-store", () =>
        {
            PrefabStore store = Add<PrefabStore>("PrefabStore");
            GameObject goal = Prefab("Goal", p =>
            {
                // Model and trigger share the same centre and size, so the finish trigger covers
                // the whole 16 by 4 goal block standing on the origin.
                Block("Model", p.transform, Vector3.up * 2, new Vector3(16, 4, 1));
                p.AddComponent<Goal>();
                BoxCollider trigger = p.AddComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.center = Vector3.up * 2;
                trigger.size = new Vector3(16, 4, 1);
            });
            store.Prefabs = new[] { Thing("Crate", Vector3.one * 2), Thing("Ramp", new Vector3(4, 1, 6)), Thing("Tree", new Vector3(1, 6, 1)), goal };
            store.RoadPrefabs = new[] { Thing("Road Straight", new Vector3(16, 0.5f, 16)), Thing("Road Bump", new Vector3(16, 1.5f, 16)), Thing("Road Wall", new Vector3(16, 4, 2)) };
        });

        Scenes.Add("main-menu", () =>
        {
            MenuItemSelector menu = Menu("MainMenu", Music.TrackName.Menu, null);
            // The main menu has no previous level, and backing out of it quits.
            menu.QuitOnBack = true;
            menu.OptionsEnabled = true;
            MainItem(menu, MenuItemMain.ActionType.SingleRace, "Single Race", "One level, with the best times kept");
            MainItem(menu, MenuItemMain.ActionType.GrandPrix, "Grand Prix", "Every level of a world; the top score wins");
            MainItem(menu, MenuItemMain.ActionType.Remix, "Remix", "Random levels of the Remix world");
        });

        Scenes.Add("world-select", () =>
        {
            MenuItemSelector menu = Menu("WorldSelect", Music.TrackName.Menu, "main-menu");
            for (int i = 0; i < MainScene.Worlds.Length; i++)
            {
                MenuItemWorld item = Item<MenuItemWorld>(menu, "World" + (i + 1), "");
                item.WorldIndex = i;
                // The first Text under an item is the Title label made by Item, so WorldName is
                // that label, which starts empty.
                item.WorldName = item.GetComponentInChildren<UnityEngine.UI.Text>();
                // The Remix world is played through the main menu's Remix.
                item.IsSelectable = MainScene.Worlds[i][0] != "Remix";
            }
        });

        Scenes.Add("options", () =>
        {
            MenuItemSelector menu = Menu("Options", Music.TrackName.Menu, "main-menu");
            OptionItem(menu, MenuItemOption.ActionType.SoundVolume, "Sound volume");
            OptionItem(menu, MenuItemOption.ActionType.MusicVolume, "Music volume");
            OptionItem(menu, MenuItemOption.ActionType.AIMode, "AI riders");
            OptionItem(menu, MenuItemOption.ActionType.Clear, "Clear saved data");
            OptionItem(menu, MenuItemOption.ActionType.Credits, "Credits");
        });

        Scenes.Add("credits", () =>
        {
            MenuItemSelector menu = Menu("Credits", Music.TrackName.Menu, "main-menu");
            // Does nothing on Return but show the menu again.
            Item<MenuItemOption>(menu, "Thanks", "Thanks for playing");
        });
    }

    static GameObject Thing(string name, Vector3 size)
    {
        // The model is raised by half its height so it stands on the prefab origin: a Tree 6 tall
        // is centred at y 3.
        return Prefab(name, p => Block("Model", p.transform, Vector3.up * size.y * 0.5f, size));
    }

    /// <summary>A menu level: a Level, and a selector that takes the menu input once it starts.</summary>
    static MenuItemSelector Menu(string name, Music.TrackName track, string previousLevel)
    {
        Level level = Add<Level>(name);
        level.TrackNumber = track;
        level.Camera = Add<Camera>("Camera", level.transform);
        // The level camera stays off; what is seen comes from the items' own cameras.
        level.Camera.enabled = false;
        MenuItemSelector menu = Add<MenuItemSelector>("Menu", level.transform);
        menu.gameObject.AddComponent<AudioSource>();
        menu.MakeActiveOnStart = true;
        menu.PreviousLevel = previousLevel;
        return menu;
    }

    /// <summary>A menu item that shows through its own camera, with a title.</summary>
    static T Item<T>(MenuItemSelector menu, string name, string title) where T : MenuItemBase
    {
        T item = Add<T>(name, menu.transform);
        item.Camera = Add<Camera>("Camera", item.transform);
        // Each item's camera renders through the Desaturate shader.
        item.Camera.gameObject.AddComponent<FullscreenShader>().Shader = Shader.Find("Desaturate");
        item.Border = Picture("Border", item.transform, Color.white, false).gameObject;
        Label("Title", item.transform, title);
        return item;
    }

    static void MainItem(MenuItemSelector menu, MenuItemMain.ActionType action, string title, string description)
    {
        // The item object is named after its action, as in "SingleRace".
        MenuItemMain item = Item<MenuItemMain>(menu, action.ToString(), title);
        item.Action = action;
        // Finds the label that Item named "Title", so that name must stay the same in both places.
        item.Title = item.transform.Find("Title") as RectTransform;
        item.Description = Label("Description", item.transform, description).rectTransform;
    }

    static void OptionItem(MenuItemSelector menu, MenuItemOption.ActionType action, string title)
    {
        MenuItemOption item = Item<MenuItemOption>(menu, action.ToString(), title);
        item.Action = action;
        // The Value label starts empty.
        item.Value = Label("Value", item.transform, "");
    }
}
