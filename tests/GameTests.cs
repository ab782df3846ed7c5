/*
 * xUnit tests that run the example's scenes in process: they type commands through Commands.Run or
 * call Engine.Frame directly, then look up objects by name in Engine.scene and check fields,
 * positions and captured console output. Engine, Resources, FightController.allies, Application
 * and Console.Out are static, so the constructor returns them to a fresh state and builds
 * MenuScene before each test, and tests must not run side by side. Time moves only in frames of
 * 1/64 second, so each wait is a frame count, and input must be set before the frame that reads
 * it.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the game does, driven as the example drives the scripts, with the rules
// each rests on. Every test starts in MenuScene from the state a fresh run has.
public class GameTests
{
    /// <summary>
    /// Receives everything written to Console, from Debug.Log, Debug.LogError and Commands alike,
    /// so tests can search the messages.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Reset comes before the new scene is built; otherwise the previous test's objects,
        // pending calls and input flags would still act in this test's first frame.
        Engine.Reset();
        Resources.character = Resources.spirit = 0;
        FightController.allies.Clear();
        // A new temporary folder for each test, so no save file carries over from another test.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        System.Console.SetOut(log);
        Scenes.Start();
    }

    static void Run(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    /// <summary>
    /// First throws when the name is missing, so Find doubles as a check that the object is loaded.
    /// </summary>
    static GameObject Find(string name) => Engine.scene.First(g => g.name == name);
    static T Get<T>(string name) where T : class => Find(name).GetComponent<T>();
    static bool[] Active(params string[] names) => names.Select(n => Find(n).activeSelf).ToArray();
    static Resources Res => Get<Resources>("GameManager");
    static (int, int, Vector3, int, int) Saved => (Res.souls, Res.coins, Res.position, Resources.character, Resources.spirit);

    // Builds the scene at the end of a frame; with start, runs the frame in which its scripts start.
    static void Load(string scene, bool start = false)
    {
        // Swap is a public method on a GameManager component; the scene appears only at the end of
        // the frame below.
        Run("call GameManager Swap " + scene);
        Engine.Frame();
        if (start) Engine.Frame();
    }

    // The fight camera stands at (0, 1) with 50 pixels a unit on an 800 x 600 screen.
    static void Click(Vector3 p) => Run($"mouse {p.x * 50 + 400} {(p.y - 1) * 50 + 300}", "click");

    /// <summary>
    /// Instantiate sends Awake to the copy and puts it in the scene, unlike the prefab itself.
    /// </summary>
    static GameObject NewEvent(int prefab, float x, float y) => Object.Instantiate(
        Get<MapController>("MapController").storyBaseObjects[prefab], new Vector3(x, y, 0), Quaternion.identity);

    [Fact]
    public void MenuAnimates()
    {
        var menu = Get<MenuController>("MenuController");
        foreach (var eye in menu.eyes) eye.GetComponent<CanvasGroup>().alpha = 0.5f;
        foreach (var star in menu.stars) star.transform.localScale = new Vector3(2, 2, 1);
        menu.ghost.transform.position = new Vector3(-1, -1, 0);
        // The eyes, stars and ghost start from the values set just above; after five seconds, 320
        // frames, each check below must hold.
        Run("wait 5");
        Assert.All(menu.eyes, eye => Assert.Contains(eye.GetComponent<Image>().sprite, menu.eyesImages.Take(2)));
        Assert.All(menu.eyes, eye => Assert.Contains(eye.GetComponent<CanvasGroup>().alpha, new[] { 0f, 1f }));
        Assert.All(menu.stars, star => Assert.Equal((180f, true), (star.transform.rotation.eulerAngles.z,
            star.transform.localScale.x == star.transform.localScale.y && star.transform.localScale.x <= 1)));
        var ghost = menu.ghost.transform.position;
        Assert.True(ghost.x >= 0 && ghost.x < Screen.width && ghost.y >= 0 && ghost.y < Screen.height);
        Run("wait 5");
        Assert.All(menu.stars, star => Assert.Equal(0, star.transform.rotation.eulerAngles.z));
    }

    [Fact]
    public void ChoosesHeroAndSpirit()
    {
        // Index 2 selects the Hero2 and Ability2 sprites; the indices are static on Resources and
        // must survive a scene load.
        Run("call GameManager SetCharacter 2", "call GameManager SetSpirit 3");
        Assert.Equal(("Hero2", "Ability2"), (Get<Image>("HeroImage").sprite.name, Get<Image>("AbilityImage").sprite.name));
        Load("MapScene");
        Assert.Equal((2, 3), (Resources.character, Resources.spirit));
    }

    [Fact]
    public void SavesAndLoads()
    {
        (Res.souls, Res.coins, Res.position, Resources.character, Resources.spirit) = (7, 9, new Vector3(4, -2, 1), 1, 2);
        // Saves the values set just above; the file lands as data.obama in this test's own folder.
        Run("call GameManager SaveInfo");
        Assert.True(File.Exists(Application.persistentDataPath + "/data.obama"));
        (Res.souls, Res.coins, Res.position, Resources.character, Resources.spirit) = (0, 0, new Vector3(0, 0, 5), 0, 0);
        Run("call GameManager LoadInfo");
        Assert.Equal((7, 9, new Vector3(4, -2, 5), 1, 2), Saved);
        Assert.Contains("Saved!\nLoaded!", log.ToString());
    }

    [Fact]
    public void LoadWithoutValidSaveKeepsValues()
    {
        (Res.souls, Res.coins, Res.position, Resources.character, Resources.spirit) = (3, 4, new Vector3(1, 2, 0), 1, 2);
        Run("call GameManager LoadInfo");
        Assert.Contains("Save file does not exist", log.ToString());
        using (var file = File.Create(Application.persistentDataPath + "/data.obama"))
        {
#pragma warning disable SYSLIB0011
            new BinaryFormatter().Serialize(file, new System.Collections.Generic.List<int>());
#pragma warning restore SYSLIB0011
        }
        Run("call GameManager LoadInfo");
        // The text is what Engine.Invoke logs when the called method throws: the Error: prefix
        // from Debug.LogError, then the exception type and its message.
        Assert.Contains("Error: SerializationException: Unexpected type in save file", log.ToString());
        Assert.Equal((3, 4, new Vector3(1, 2, 0), 1, 2), Saved);
    }

    [Fact]
    public void SwapsScenesKeepingManagers()
    {
        Run("call GameManager Swap MapScene");
        // Swap shows these panels at once, but the active scene name changes only after the frame
        // that loads it.
        Assert.Equal(new[] { true, true }, Active("ResourcePanel", "SaveButton"));
        Assert.Equal("MenuScene", SceneManager.GetActiveScene().name);
        Engine.Frame();
        Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
        // Find throws on a missing name, so this checks that the kept objects came along and that
        // MapController was built.
        Assert.All(new[] { "GameManager", "OptionsPanel", "AudioManager", "MapController" }, n => Find(n));
        Assert.DoesNotContain(Engine.scene, g => g.name == "MenuController");
        Run("call GameManager Swap MenuScene");
        Assert.Equal(new[] { false, false }, Active("ResourcePanel", "SaveButton"));
        Engine.Frame();
        // Building MenuScene again makes a new GameManager, Canvas and AudioManager; after the
        // frame, each name must appear exactly once.
        Assert.All(new[] { "GameManager", "Canvas", "AudioManager" }, n => Assert.Single(Engine.scene, g => g.name == n));
    }

    [Fact]
    public void EscapeSlidesOptionsInAndOut()
    {
        var options = Find("OptionsPanel").transform;
        var clear = Get<CanvasGroup>("ClearPanel");
        // One frame after escape, the options panel must be partway, between -600 and -300; 32
        // frames later it is at 0 with ClearPanel shown and opaque, and a second escape returns it
        // to -600 with alpha 0.
        Run("key escape");
        Assert.InRange(options.localPosition.y, -Screen.height, -Screen.height / 2);
        Run("wait 0.5");
        Assert.Equal((0f, 1f, true), (options.localPosition.y, clear.alpha, clear.gameObject.activeSelf));
        Run("key escape", "wait 0.5");
        Assert.Equal((-Screen.height, 0f), (options.localPosition.y, clear.alpha));
    }

    [Fact]
    public void TogglesPanelsAndQuits()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        // Hero true must show HeroPanel and hide MenuPanel; Soul true then hides HeroPanel; Hero
        // false brings MenuPanel back and leaves SoulPanel shown.
        Run("call GameManager Hero true");
        Assert.Equal(new[] { true, false }, Active("HeroPanel", "MenuPanel"));
        Run("call GameManager Soul true");
        Assert.Equal(new[] { true, false }, Active("SoulPanel", "HeroPanel"));
        // QuitGame must raise Application.quitting, which the handler above records.
        Run("call GameManager Hero false", "call GameManager QuitGame");
        Assert.Equal(new[] { false, true, true }, Active("HeroPanel", "MenuPanel", "SoulPanel"));
        Assert.True(quit);
    }

    [Fact]
    public void MapSpawnsEventsAndClouds()
    {
        Load("MapScene");
        var events = Engine.scene.Where(g => g.GetComponent<Eventnum>() != null).Select(g => g.transform.position);
        var clouds = Engine.scene.Where(g => g.name == "Cloud(Clone)").Select(g => g.transform.position);
        // Prefabs are out of Engine.scene, so only spawned copies count: 200 events and 500
        // clouds, each at whole-number coordinates inside its range.
        Assert.Equal(200, events.Count(p => OnGrid(p, 200)));
        Assert.Equal(500, clouds.Count(p => OnGrid(p, 300)));
        var near = NewEvent(1, 60, -34); // Terrain1 stands at (60, -40) with radius 3
        var far = NewEvent(1, 60, -30);
        // near is 6 units from Terrain1's centre and far is 10; after one frame, only far may
        // remain.
        Engine.Frame();
        Assert.DoesNotContain(near, Engine.scene);
        Assert.Contains(far, Engine.scene);
    }

    static bool OnGrid(Vector3 p, int range) =>
        p.x == (int)p.x && p.y == (int)p.y && p.x >= -range && p.x < range && p.y >= -range && p.y < range;

    [Fact]
    public void PlayerWalksTowardCursorPushingFog()
    {
        Res.position = new Vector3(0, -2, 0);
        Load("MapScene");
        var clouds = Engine.scene.Where(g => g.name == "Cloud(Clone)").Select(g => g.transform).ToArray();
        clouds[0].position = new Vector3(3, -1, 0);
        clouds[1].position = new Vector3(0, 7.5f, 0); // beyond the player's reach until it walks
        Run("wait 0.5");
        // Half a second, 32 frames, with no input: the cloud at (3, -1) must have been pushed to
        // (6, 0, 0), while the one at y 7.5 stays put.
        Assert.Equal((new Vector3(6, 0, 0), 7.5f), (clouds[0].position, clouds[1].position.y));
        var player = Find("Player").transform;
        // The map camera rides on the player, so screen (400, 500) is 200 pixels, or 4 units,
        // above it; holding Fire2 for 64 frames must bring the player from (0, -2) to (0, 3), with
        // the stored position following.
        Run("mouse 400 500", "hold", "wait 1", "release");
        Assert.Equal((new Vector3(0, 3, 0), player.position), (player.position, Res.position));
        // Walking up shows Runo0, the back view; walking down shows Runo1.
        Assert.Equal("Runo0", Get<SpriteRenderer>("PlayerImage").sprite.name);
        Assert.True(clouds[1].position.y > 7.5f);
        // key tab runs a frame of its own and opens MapPanel; a second tab closes it.
        Run("mouse 400 100", "hold", "wait 0.1", "key tab");
        Assert.Equal(("Runo1", true), (Get<SpriteRenderer>("PlayerImage").sprite.name, Find("MapPanel").activeSelf));
        Run("key tab");
        Assert.False(Find("MapPanel").activeSelf);
    }

    [Fact]
    public void WalkingIntoEventOpensItsStory()
    {
        Load("MapScene");
        // The event starts at (0, 20) for one frame and is then set in the player's path at (0,
        // 2).
        var story = NewEvent(0, 0, 20);
        var cloud = Find("Cloud(Clone)").transform;
        cloud.position = new Vector3(0, 9.5f, 0); // beyond the player's reach, within the event's
        Engine.Frame();
        story.transform.position = new Vector3(0, 2, 0);
        // Walking up for 16 frames must reach the event, open StoryPanel0 for selector 0 with two
        // of the four choices shown, and push the cloud beyond 9.5.
        Run("mouse 400 500", "hold", "wait 0.25", "release");
        Assert.True(cloud.position.y > 9.5f);
        Assert.Equal(new[] { true, false, true, true, false, false }, Active("StoryPanel0", "StoryPanel1", "Choice0", "Choice1", "Choice2", "Choice3"));
        Assert.Equal(new[] { "Title 0", "Story 0", "Fight", "Flee" }, new[] { "StoryText", "Story", "Choice0", "Choice1" }
            .Select(n => Find(n).GetComponentInChildren<Text>().text));
        var four = NewEvent(0, 0, 50).GetComponent<Eventnum>();
        four.choiceText = new[] { "A", "B", "C", "D" };
        // Calling Story directly with four choice texts must show all four Choice objects.
        four.Story();
        Assert.Equal(new[] { true, true }, Active("Choice2", "Choice3"));
        // closePanels must hide both story panels, and AddSouls and AddCoins must add their
        // argument to Resources.
        Run("call MapController closePanels", "call MapController AddSouls 3", "call MapController AddCoins 5");
        Assert.Equal(new[] { false, false }, Active("StoryPanel0", "StoryPanel1"));
        Assert.Equal((3, 5), (Res.souls, Res.coins));
        NewEvent(1, 0, 50).GetComponent<Eventnum>().Story();
        Assert.Equal(new[] { false, true }, Active("StoryPanel0", "StoryPanel1"));
    }

    [Fact]
    public void FightSetsUpGrid()
    {
        Run("call GameManager SetCharacter 3");
        Load("FightScene", true);
        var fight = Get<FightController>("FightController");
        var box = Find("TileBox").transform;
        // 98 tiles: 14 columns from x -6 to 7 times 7 rows from y -2 to 4, as TileBox children
        // with x in the outer loop and y in the inner one.
        Assert.Equal(from x in Enumerable.Range(-6, 14) from y in Enumerable.Range(-2, 7) select new Vector3(x, y, 0),
            Enumerable.Range(0, 98).Select(i => box.GetChild(i).position));
        var tile = fight.player.transform.parent;
        // The player is parented to currentTile, shares its position and starts on the bottom row.
        Assert.Equal((fight.currentTile, tile.position, -2f), (tile.gameObject, fight.player.transform.position, tile.position.y));
        Assert.InRange(tile.position.x, -6, 6);
        Assert.Equal("HeroAbility3", Get<Image>("HeroAbility").sprite.name);
        Assert.Same(fight.cycleImages[fight.activeCycle], Get<Image>("Image").sprite);
        // Loading the fight a second time must leave only the new player in the static allies
        // list.
        Load("FightScene", true);
        Assert.Equal(new[] { Get<FightController>("FightController").player }, FightController.allies);
    }

    [Fact]
    public void PlayerMovesOnlyToHighlightedTile()
    {
        Load("FightScene", true);
        var fight = Get<FightController>("FightController");
        var start = fight.player.transform.position;
        var steps = new[] { new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(-1, 0, 0) };
        // After a click on the player, a click two rows up must not move it, and the lit tiles
        // must be its neighbours above, to the right and to the left.
        Click(start);
        Click(start + steps[0] + steps[0]);
        var lit = fight.highlightedTile.ToList();
        Assert.Equal(start, fight.player.transform.position);
        // No neighbour lies below the bottom row; one to the right always exists, since x is at
        // most 6 and the grid reaches 7, while the left one is dropped when the player starts at x
        // -6.
        Assert.Equal(steps.Where(s => start.x + s.x >= -6), lit.Select(t => t.transform.position - start));
        Assert.All(lit, t => Assert.Equal(Color.magenta, t.GetComponent<SpriteRenderer>().color));
        // A click on a lit tile moves the player there and returns every lit tile to white.
        Click(start + steps[0]);
        Assert.Equal(start + steps[0], fight.player.transform.position);
        Assert.All(lit, t => Assert.Equal(Color.white, t.GetComponent<SpriteRenderer>().color));
    }

    [Fact]
    public void TimerCountsDownAndRestarts()
    {
        Load("FightScene");
        // One frame builds the scene, then 64 frames pass before Cycle; Timer must read 29 and
        // currentTime 24.
        Run("wait 1", "call FightController Cycle");
        var fight = Get<FightController>("FightController");
        Assert.Equal((24f, "29"), (fight.currentTime, Get<Text>("Timer").text));
        Assert.Same(fight.cycleImages[fight.activeCycle], Get<Image>("Image").sprite);
        // After 24 more seconds, currentTime must be back at 30.
        Run("wait 24");
        Assert.Equal(30, fight.currentTime);
    }

    [Fact]
    public void PlaysNamedSound()
    {
        var sources = Find("AudioManager").GetComponents<AudioSource>();
        // Only the Theme source may be playing, and the sources must follow the order of the Sound
        // entries, each with its volume and pitch.
        Run("call AudioManager Play Theme");
        Assert.Equal(new[] { ("Click", 1f, 1f, false), ("Theme", 0.5f, 1.5f, true) },
            sources.Select(s => (s.clip.name, s.volume, s.pitch, s.isPlaying)));
    }
}
