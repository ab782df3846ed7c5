// The three scenes, built in code as scene files would set them: only the objects and field values
// that the scripts look up or use, with blank placeholder sprites and clips and short texts.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The masks below shift 1 by these numbers, giving 256 for terrain and 512 for clouds, which
    /// Physics2D.OverlapCircleAll tests against each collider's layer.
    /// </summary>
    const int terrainLayer = 8, cloudLayer = 9;

    /// <summary>
    /// LoadScene only records the name, so the Frame below builds MenuScene at its end and sends
    /// Awake; Start messages wait for the next frame.
    /// </summary>
    public static void Start()
    {
        Engine.Register("MenuScene", Menu);
        Engine.Register("MapScene", Map);
        Engine.Register("FightScene", Fight);
        SceneManager.LoadScene("MenuScene");
        Engine.Frame();
    }

    /// <summary>
    /// Parenting comes before localPosition, so x, y and z are relative to the parent; every new
    /// object also joins Engine.scene.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// Names run name0, name1 and so on, which the tests compare against.
    /// </summary>
    static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();

    static void Collider(GameObject go, float radius, int layer = 0, bool trigger = false)
    {
        go.layer = layer;
        var c = go.AddComponent<Collider2D>();
        c.radius = radius;
        c.isTrigger = trigger;
    }

    static Sound Sound(string name, float volume, float pitch) =>
        new Sound { name = name, clip = new AudioClip { name = name }, volume = volume, pitch = pitch };

    static void Menu()
    {
        var menu = Add<MenuController>("MenuController");
        // Eye0 to Eye2 each carry a CanvasGroup and an Image.
        menu.eyes = Enumerable.Range(0, 3).Select(i => Add<CanvasGroup>("Eye" + i).gameObject).ToArray();
        foreach (var eye in menu.eyes) eye.AddComponent<Image>();
        menu.stars = new[] { Obj("Star0"), Obj("Star1") };
        menu.ghost = Obj("Ghost");
        menu.heroImage = Add<Image>("HeroImage").gameObject;
        menu.abilityImage = Add<Image>("AbilityImage").gameObject;
        menu.eyesImages = Sprites("Eye", 2);

        var manager = Obj("GameManager");
        var resources = manager.AddComponent<Resources>();
        resources.heroImages = Sprites("Hero", 4);
        resources.abilityImages = Sprites("Ability", 4);
        resources.menuController = menu;

        var panels = manager.AddComponent<Panelswap>();
        var canvas = Obj("Canvas");
        panels.optPanel = Obj("OptionsPanel", canvas, active: false);
        panels.clearPanel = Add<CanvasGroup>("ClearPanel", canvas);
        panels.clearPanel.gameObject.SetActive(false);
        panels.resourcePanel = Obj("ResourcePanel", canvas, active: false);
        panels.saveButton = Obj("SaveButton", canvas, active: false);
        // These three panels are roots, outside Canvas.
        panels.menuPanel = Obj("MenuPanel");
        panels.heroPanel = Obj("HeroPanel", active: false);
        panels.soulPanel = Obj("SoulPanel", active: false);
        var audio = Add<AudioManager>("AudioManager");
        audio.sounds = new[] { Sound("Click", 1, 1), Sound("Theme", 0.5f, 1.5f) };
        panels.audioManager = audio.gameObject;
    }

    /// <summary>
    /// The selector also numbers the title and story texts, and the 0.5 trigger circle is what a
    /// walking player's collider meets to set off OnTriggerEnter2D. Engine.Prefab takes the event
    /// out of the scene, so only Instantiate copies act.
    /// </summary>
    static GameObject StoryEvent(int selector, params string[] choices)
    {
        var go = Obj("Event" + selector);
        var story = go.AddComponent<Eventnum>();
        story.selector = selector;
        story.storyText = "Title " + selector;
        story.story = "Story " + selector;
        story.choiceText = choices;
        story.terrain = 1 << terrainLayer;
        Collider(go, 0.5f, trigger: true);
        return Engine.Prefab(go);
    }

    static void Map()
    {
        var map = Add<MapController>("MapController");
        // Prefab 0 offers two choices, prefab 1 none.
        map.storyBaseObjects = new[] { StoryEvent(0, "Fight", "Flee"), StoryEvent(1) };
        var cloud = Obj("Cloud");
        // The cloud's collider sits on its Fog child, on the cloud layer, with radius 1.
        Collider(Obj("Fog", cloud), 1, cloudLayer);
        map.cloudBaseObjects = new[] { Engine.Prefab(cloud) };
        Collider(Obj("Terrain0"), 5, terrainLayer);
        // Terrain1 is a radius 3 circle at (60, -40), 60 units away from Terrain0 at the origin.
        Collider(Obj("Terrain1", null, 60, -40), 3, terrainLayer);

        // StoryPanel0 holds StoryText, Story and ChoiceBox, whose four Choice children each hold a
        // Text named Text; StoryPanel1 has no children.
        var panel = Obj("StoryPanel0", active: false);
        Add<Text>("StoryText", panel);
        Add<Text>("Story", panel);
        var box = Obj("ChoiceBox", panel);
        for (int i = 0; i < 4; i++) Add<Text>("Text", Obj("Choice" + i, box));
        map.choiceBoxref = box.transform;
        map.storyPanelsRef = new[] { panel, Obj("StoryPanel1", active: false) };

        var player = Obj("Player");
        var walk = player.AddComponent<FollowMouse>();
        Collider(player, 0.5f);
        Add<SpriteRenderer>("PlayerImage", player);
        // The camera is a child of the player, so screen positions map to world points around
        // wherever the player stands.
        Obj("Camera", player, z: -10).AddComponent<Camera>();
        walk.cloudLayer = 1 << cloudLayer;
        walk.mapPanel = Obj("MapPanel", active: false);
        // Runo0 becomes the back view, Runo1 the front and Runo2 the side.
        var sprites = Sprites("Runo", 3);
        walk.runoBack = sprites[0];
        walk.runoFront = sprites[1];
        walk.runoSide = sprites[2];
    }

    /// <summary>
    /// The SpriteRenderer is on the tile's root but the collider on its TileCollider child, so a
    /// ray hit returns the child.
    /// </summary>
    static GameObject Tile(string name)
    {
        var tile = Obj(name);
        tile.AddComponent<SpriteRenderer>();
        Collider(Obj("TileCollider", tile), 0.5f);
        return Engine.Prefab(tile);
    }

    static void Fight()
    {
        var fight = Add<FightController>("FightController");
        fight.tilePrefabs = new[] { Tile("Grass"), Tile("Stone") };
        fight.tileBox = Obj("TileBox");
        fight.player = Obj("Player");
        // The player's collider sits one unit nearer the camera than z 0, so GetRayIntersection,
        // which takes the lowest z, picks it over a tile collider at the same point.
        Collider(Obj("PlayerCollider", fight.player, z: -1), 0.5f);
        fight.enemy = Obj("Enemy");
        fight.timer = Add<Text>("Timer");
        fight.cycleButton = Obj("CycleButton");
        Add<Image>("Image", fight.cycleButton);
        fight.heroAbilityButton = Add<Image>("HeroAbility").gameObject;
        fight.heroAbilityImages = Sprites("HeroAbility", 4).ToList();
        fight.cycleImages = Sprites("Cycle", 3).ToList();
        // The fight camera at (0, 1) is the point the tests' Click helper converts from.
        Obj("Camera", null, 0, 1, -10).AddComponent<Camera>();
    }
}
