// The host's part: builds the scene that the engine would load, then runs frames on the stand-in
// engine. Each line of standard input is "<frames> [KeyCode ...]": those keys are held for that many
// frames, then what the screen would show is printed.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Builds the scene once, then treats each line of standard input as a batch of frames run through
// Engine.Frame, printing the frame count, camera, player and any visible text after each batch.
// Scene.Build registers the player, the effects and both level maps as Resources prefabs, which
// takes them out of the live scene. A quit from the game ends both the frame loop and the reading
// of input.
Scene.Build();
string line;
while (!Application.hasQuit && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var keys = new KeyCode[Math.Max(words.Length - 1, 0)];
    // A line is skipped if it is empty, if its first word is not an integer, or if any later word
    // is not a KeyCode name. IsDefined runs first because Enum.TryParse alone would also accept a
    // number such as "3". Contains(false) stops the lazy Select at the first bad word. Each key is
    // written into keys[i] as its word passes, so "10 R Escape" gives {R, Escape}.
    if (words.Length == 0 || !int.TryParse(words[0], out int frames) || words.Skip(1).Select((w, i) => Enum.IsDefined(typeof(KeyCode), w) && Enum.TryParse(w, out keys[i])).Contains(false))
    {
        Console.WriteLine("skipped, not <frames> [KeyCode ...]: " + line);
        continue;
    }
    // A zero or negative count runs no frame but still prints. The same keys are passed on every
    // frame, so GetKeyDown is true only on the first frame of the batch, and only for keys not
    // held at the end of the previous line.
    for (int i = 0; i < frames && !Application.hasQuit; i++)
    {
        Engine.Frame(keys);
    }
    var player = UnityEngine.Object.FindObjectOfType<PaperguyLogic>();
    Console.WriteLine($"frame {Time.frameCount}: camera {Camera.main.transform.position}; " + (player == null ? "no player" :
        $"player {player.transform.position} {player.CurrentPapermode} facing {(player.GetComponent<SpriteRenderer>().flipX ^ player.transform.right.x < 0.0f ? "left" : "right")}"));
    foreach (var text in new[] { Scene.Title, Scene.Dialog }.Where(t => t.color.a > 0.0f))
    {
        Console.WriteLine($"  \"{text.text}\" alpha {text.color.a:0.00}");
    }
}

/// <summary>
/// The scene as the engine would load it, with the prefabs it uses: the player, two effects and two
/// level maps under Resources "Levels/One" and "Levels/Two".
/// </summary>
public static class Scene
{
    public static Text Title, Dialog;

    public static void Build()
    {
        Engine.NewScene();
        Add<Camera>("Camera", 0.0f, 0.0f).gameObject.AddComponent<Followey>();
        var audio = Add<AudioSource>("Audio", 0.0f, 0.0f).gameObject.AddComponent<AudioPlayah>();
        // Every public AudioClip field gets a clip named after the field, so each sound prints as
        // "sound: " and that field name.
        foreach (var field in typeof(AudioPlayah).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
        {
            field.SetValue(audio, new AudioClip { name = field.Name });
        }
        var dialog = Add<Image>("DialogBox", 0.0f, 0.0f).gameObject.AddComponent<DialogBox>();
        dialog.TextLine = Dialog = Add<Text>("TextLine", 0.0f, 0.0f);
        var levels = Add<LevelManager>("LevelManager", 0.0f, 0.0f);
        levels.Titletext = Title = Add<Text>("Title", 0.0f, 0.0f);
        levels.Levels = new() { new() { Name = "First Fold", Map = "One" }, new() { Name = "Wet Paper", Map = "Two" } };
        var transition = Add<LoadNextLevel>("Transition", 0.0f, 0.0f);
        transition.Levelsy = levels;
        // The clip plays from the first frame and sends LoadNext to the transition's behaviours
        // once 0.5 s has passed, about 25 frames of 0.02 s.
        Animate(transition.gameObject, 1.0f, "LoadNext", 0.5f);

        var player = new GameObject("Paperguy");
        player.transform.position = new Vector3(0.0f, 0.5f, 0.0f);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<SpriteRenderer>();
        var logic = player.AddComponent<PaperguyLogic>();
        logic.BipedalCollision = Box(player, "Bipedal", 0.0f, 0.0f, 0.5f, 1.0f, false);
        logic.ParachuteCollision = Box(player, "Parachute", 0.0f, 0.0f, 1.0f, 1.0f, false);
        logic.PlaneCollision = Box(player, "Plane", 0.0f, 0.0f, 1.0f, 0.3f, false);
        logic.BoatCollision = Box(player, "Boat", 0.0f, 0.0f, 1.0f, 0.4f, false);
        Add<ParticleSystem>("Trail", 0.0f, 0.0f, player).loop = true;
        logic.FormChangePrefab = Effect("FormChange");
        // Resources.Add removes the object and its current children from the scene. That is why it
        // comes after all their Add calls, since a later child would stay live.
        Resources.Add("Paperguy", player);

        var burst = Effect("ExitSplosion");
        var one = Level("One", logic, burst, 12.0f);
        // A negative height puts the box below its origin: size.y 5 and offset -2.5 give y from -5
        // to 0 and x from -5 to 15, so the ground top is level with the entrance.
        Box(one, "Ground", 5.0f, 0.0f, 20.0f, -5.0f, false);
        Box(one, "Hint", 3.0f, 0.0f, 2.0f, 3.0f, true).gameObject.AddComponent<Hintbox>().HintText = "Keys 1-4 fold you: 1 walker, 2 parachute, 3 plane, 4 boat.";
        Box(one, "Flame", -3.0f, 0.0f, 1.0f, 1.0f, true).gameObject.AddComponent<FlameLogic>();
        Resources.Add("Levels/One", one);

        var two = Level("Two", logic, burst, 14.0f);
        Box(two, "Ground", -0.5f, 0.0f, 9.0f, -5.0f, false);
        // The water spans x 4 to 8 and y -3 to -1.5, over the pool floor at y -4 to -3, in the gap
        // between Ground (x up to 4) and FarGround (x from 8).
        Box(two, "Water", 6.0f, -1.5f, 4.0f, -1.5f, true).gameObject.AddComponent<WaterLogic>();
        Box(two, "PoolFloor", 6.0f, -3.0f, 4.0f, -1.0f, false);
        Box(two, "FarGround", 14.0f, 0.0f, 12.0f, -5.0f, false);
        Box(two, "Waterfall", -3.0f, 0.0f, 1.0f, 5.0f, true).gameObject.AddComponent<WaterLogic>().IsWaterfallargh = true;
        Resources.Add("Levels/Two", two);
    }

    private static T Add<T>(string name, float x, float y, GameObject parent = null) where T : Component, new()
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent?.transform;
        obj.transform.localPosition = new Vector3(x, y, 0.0f);
        return obj.AddComponent<T>();
    }

    /// <summary>
    /// A box whose origin is at its bottom, or at its top when the height is negative.
    /// </summary>
    private static BoxCollider2D Box(GameObject parent, string name, float x, float y, float width, float height, bool trigger)
    {
        var box = Add<BoxCollider2D>(name, x, y, parent);
        box.size = new Vector2(width, Math.Abs(height));
        // For a height of 2 the offset is 1, so the box spans y to y+2.
        box.offset = new Vector2(0.0f, height / 2.0f);
        box.isTrigger = trigger;
        return box;
    }

    private static void Animate(GameObject obj, float length, string functionName, float time) =>
        obj.AddComponent<Animation>().clip = new AnimationClip { length = length, events = new[] { new AnimationEvent { functionName = functionName, time = time } } };

    private static GameObject Effect(string name)
    {
        var effect = Add<ParticleSystem>(name, 0.0f, 0.0f).gameObject;
        effect.AddComponent<ParticlesGoByeBye>();
        Resources.Add("Effects/" + name, effect);
        return effect;
    }

    /// <summary>
    /// A level map with its entrance at the origin and its exit at the given x.
    /// </summary>
    private static GameObject Level(string map, PaperguyLogic player, GameObject burst, float exitX)
    {
        var level = new GameObject(map);
        var entrance = Add<Entrance>("Entrance", 0.0f, 0.0f, level);
        entrance.PaperguyPrefab = player;
        Animate(entrance.gameObject, 0.5f, "SpawnPlayer", 0.2f);
        var exit = Box(level, "Exit", exitX, 0.0f, 1.0f, 2.0f, true).gameObject.AddComponent<Exit>();
        exit.ExitSplosion = burst;
        Animate(exit.gameObject, 0.5f, "FinalEnd", 0.5f);
        // Animation.Start reads playAutomatically on the first frame, so clearing it here keeps
        // FinalEnd from firing until Play is called.
        exit.GetComponent<Animation>().playAutomatically = false;
        return level;
    }
}
