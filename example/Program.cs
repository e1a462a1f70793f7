// The engine's part, in short: registers the build's scenes as the editor would have laid them out,
// loads the menu, then plays level 1 with the stand-in's frame loop. What it prints comes from the game's objects.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The save lives in this folder (the first argument, else a temp subfolder), so it is set before
// any scene builds the game's objects.
Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "stunt-racing-save");
Directory.CreateDirectory(Application.persistentDataPath);
Console.WriteLine("Save folder: " + Application.persistentDataPath);
// Registration must come before LoadScene: names are looked up in the registered list, and an
// unknown name gives index -1, which throws.
Scenes.Register();
// This runs synchronously: the menu is built and every component in it is awake before
// LevelsController.Instance is read.
SceneManager.LoadScene("Menu");
var levels = LevelsController.Instance;
Console.WriteLine("Completed levels in the save: " + Scenes.Completed());

levels.LoadLevel(levels.Levels[0]);
// One frame, because a scene queued with LoadSceneAsync is built only at the start of the next
// frame.
Time.Run(Time.fixedDeltaTime);
Console.WriteLine("Playing " + levels.CurrentLevelName);
var countdownText = Object.FindObjectOfType<Countdown>().countdownTMP;
string shown = null;
// 300 frames of 0.02 s make 6 s, enough for the whole countdown; a text is printed only when it
// differs from the one printed before.
for (int frame = 0; frame < 300; frame++)
{
    Time.Run(Time.fixedDeltaTime);
    if (countdownText.text != shown)
        Console.WriteLine("Countdown: " + (shown = countdownText.text));
}

// This is read only now, after the level scene has built its own car.
var car = RCC_SceneManager.Instance.activePlayerVehicle;
Time.Run(8);
// There is no physics here: Enter calls OnTriggerEnter directly on the trigger's object, passing
// the car's collider.
Scenes.Enter<Checkpoint>(car);
Time.Run(8);
Scenes.Enter<DeathArea>(car);
// This gives the death-area respawn time to finish before the position is printed.
Time.Run(1.5f);
Console.WriteLine($"Respawned at {car.transform.position}, respawns left: {Object.FindObjectOfType<RespawnManager>().countTMP.text}");
Time.Run(12);
Scenes.Enter<Level>(car);
// elapsedSeconds holds whole seconds, truncated.
Console.WriteLine($"Finished in {Timer.elapsedSeconds} s: {levels.GetStarsForLevel(levels.Levels[0].levelId)} stars");
Console.WriteLine("Completed levels in the save: " + Scenes.Completed());

public static class Scenes
{
    // Scene 0 is the menu; scenes 1 and 2 are the levels.
    public static void Register()
    {
        SceneManager.AddScene("Menu", () =>
        {
            Add<SaveSystem>("SaveSystem");
            // levels can be set after AddComponent because the stub delays every Awake until the
            // whole menu is built.
            Add<LevelsController>("LevelsController").levels = new[] { NewLevel(1), NewLevel(2) };
            Add<Ads>("Ads");
            Add<EventSystemChecker>("EventSystemChecker");
        });
        // Both levels share one builder, and their build indices 1 and 2 match the sceneIndex that
        // NewLevel sets.
        SceneManager.AddScene("Level1", BuildLevel);
        SceneManager.AddScene("Level2", BuildLevel);
    }

    public static void Enter<T>(RCC_CarControllerV3 car) where T : Component
    {
        // FindObjectOfType takes the first such component in scene order, so this throws
        // NullReferenceException when there is none; SendMessage reaches every component on that
        // object.
        Object.FindObjectOfType<T>().gameObject.SendMessage("OnTriggerEnter", car.GetComponent<Collider>());
    }

    public static string Completed()
    {
        return string.Join(", ", SaveSystem.Instance.GetCompletedLevelIds().Select(id => $"level {id} in {SaveSystem.Instance.GetTimeForLevel(id)} s"));
    }

    static LevelSO NewLevel(int number)
    {
        var level = ScriptableObject.CreateInstance<LevelSO>();
        level.levelId = number;
        level.levelName = "Level " + number;
        level.sceneIndex = number;
        return level;
    }

    static T Add<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    static void BuildLevel()
    {
        // Level's trigger reacts only to this tag.
        var car = new GameObject("Car") { tag = Constants.PLAYER_TAG };
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>();
        var controller = car.AddComponent<RCC_CarControllerV3>();
        var renderer = car.AddComponent<MeshRenderer>();
        // The order matters: index 1 is the body, whose color the tests read back.
        renderer.materials = new[] { new Material { name = "Glass" }, new Material { name = "Body" } };
        car.AddComponent<Car>().carMeshRenderer = renderer;
        var transformer = Add<CarTransformer>("CarTransformer");
        // The spawn stub moves this very object instead of copying it, so the spawned car is the
        // one set up here.
        transformer.carPrefab = controller;
        transformer.levelStartPosition = new GameObject("Start").transform;
        transformer.levelStartPosition.position = new Vector3(0, 1, 0);

        var countdown = Add<Countdown>("Countdown");
        countdown.countdownTMP = Add<TextMeshProUGUI>("CountdownText");
        countdown.countdownSound = countdown.gameObject.AddComponent<AudioSource>();
        var respawns = Add<RespawnManager>("RespawnManager");
        respawns.countTMP = Add<TextMeshProUGUI>("RespawnsLeftText");
        respawns.outOfRespawnsUI = new GameObject("OutOfRespawnsPanel");
        // The panel starts hidden and is shown once the respawns run out.
        respawns.outOfRespawnsUI.SetActive(false);

        Add<BoxCollider>("DeathArea").gameObject.AddComponent<DeathArea>();
        var checkpoint = Add<BoxCollider>("Checkpoint").gameObject.AddComponent<Checkpoint>();
        // It sits away from the start at (0,1,0), so a respawn shows which of the two points it
        // used.
        checkpoint.transform.position = new Vector3(0, 1, 200);
        Add<BoxCollider>("Finish").gameObject.AddComponent<Level>();
        Add<Timer>("Timer");
        Add<PauseMenu>("PauseMenu");
        var controls = Add<ControlSettings>("ControlSettings");
        controls.wheelImage = Add<Image>("WheelImage");
        controls.tiltImage = Add<Image>("TiltImage");
        controls.buttonsImage = Add<Image>("ButtonsImage");
        controls.colors = new PauseMenuColors { ActiveColor = new Color(1, 0.6f, 0), InactiveColor = new Color(1, 1, 1, 0.5f) };
        Add<GUITexture>("ForcedReset").gameObject.AddComponent<ForcedReset>();
    }
}
