/*
 * Drives the whole game frame by frame with held keys, then checks the player's position and
 * velocity, the current form, and the UI texts and fades. Sounds are read back as text captured
 * from the console. Every test starts from the constructor's state: console capture first, then
 * the scene build, then 100 settling frames, then a cleared sound log. The helpers chain:
 * ReachExit and ToLevelTwo are built from Run, and tests call Sounds between steps so that each
 * check sees only the sounds of the steps just taken. Test parallelization is turned off because
 * the console writer and the scene are process-wide.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static UnityEngine.KeyCode;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the start builds it: the first level is loaded and its player has landed at the
/// entrance when each test begins.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Everything written to the console collects here; Sounds reads it and empties it.
    /// </summary>
    private readonly StringWriter m_output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a freshly built scene. The
    /// writer is installed before the build so that startup output is captured and then discarded
    /// by the final Sounds call.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(m_output);
        Scene.Build();
        Run(100);
        Sounds();
    }

    /// <summary>
    /// Looked up again on every access, so after a death or an exit it reflects the current player.
    /// Body and Position throw while there is no player.
    /// </summary>
    private static PaperguyLogic Player => Object.FindObjectOfType<PaperguyLogic>();
    private static Rigidbody2D Body => Player.GetComponent<Rigidbody2D>();
    private static Vector3 Position => Player.transform.position;

    /// <summary>
    /// The same keys are held on every one of the frames; Run(1, key) acts as a single-frame press.
    /// </summary>
    private static void Run(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(keys);
        }
    }

    /// <summary>
    /// The sounds played since the last call.
    /// </summary>
    private string Sounds()
    {
        // Read and then clear, so each call returns only the output written since the previous
        // call.
        var sounds = m_output.ToString();
        m_output.GetStringBuilder().Clear();
        return sounds;
    }

    /// <summary>
    /// The README's way through the first level: past the hint, a plane from mid-jump to the exit.
    /// </summary>
    private static void ReachExit()
    {
        // Sixty frames of walking, then a jump with right held, ten more frames, then the Alpha3
        // plane form and eighty frames of flight.
        Run(60, RightArrow);
        Run(1, UpArrow, RightArrow);
        Run(10, RightArrow);
        Run(1, Alpha3);
        Run(80);
    }

    private static void ToLevelTwo()
    {
        // The 100 extra frames let the next level load and its player spawn.
        ReachExit();
        Run(100);
    }

    [Fact]
    public void StartLoadsTheFirstLevelWhoseEntranceSpawnsThePlayerThatTheCameraFollows()
    {
        Assert.Equal("First Fold", Scene.Title.text);
        Assert.NotNull(Object.FindObjectOfType<Entrance>());
        // The player already stands at (0, 0.05), because the constructor's 100 frames were enough
        // to land.
        Assert.Equal((0.0f, 0.05f), (Position.x, Position.y));
        Run(100);
        // The camera matches the player's x and y and keeps z at -10; y and z are rounded to two
        // places.
        Assert.Equal((0.0f, 0.05f, -10.0f), (Camera.main.transform.position.x, MathF.Round(Camera.main.transform.position.y, 2), MathF.Round(Camera.main.transform.position.z, 2)));
    }

    [Fact]
    public void WalkAndJump()
    {
        Run(20, LeftArrow);
        Assert.True(Position.x < -0.5f && Player.GetComponent<SpriteRenderer>().flipX);
        Run(20, RightArrow);
        Assert.False(Player.GetComponent<SpriteRenderer>().flipX);
        Run(1, UpArrow);
        Assert.Contains("JumpSound", Sounds());
        Run(10);
        Assert.True(Position.y > 0.5f);
        Run(40);
        Assert.Contains("LandSound", Sounds());
        // After the 40-frame fall the player rests at exactly 0.05 again, the same height as at
        // the entrance.
        Assert.Equal(0.05f, Position.y);
    }

    [Fact]
    public void WalkingIsCappedAtFourAndEasesToAHalt()
    {
        Run(60, RightArrow);
        // Sixty frames of holding right reach the cap of 4 exactly. After 30 free frames the
        // player has stopped: ten more frames change neither the velocity nor x.
        Assert.Equal(4.0f, Body.velocity.x);
        Run(30);
        float x = Position.x;
        Run(10);
        Assert.Equal((0.0f, x), (Body.velocity.x, Position.x));
    }

    [Fact]
    public void JumpsOnlyFromTheGroundOrWithinCoyoteTime()
    {
        // Five frames after a jump the player is still in the air, so the second press plays no
        // jump sound.
        Run(1, UpArrow);
        Run(5);
        Sounds();
        Run(1, UpArrow);
        Assert.DoesNotContain("JumpSound", Sounds());

        ToLevelTwo();
        // Each pair gives the frames spent walking past the ledge and whether the jump should
        // still fire: 5 frames still jumps, 13 does not. The leading Run(100) lets the level
        // settle or the player respawn between rounds.
        foreach (var (framesOffTheEdge, jumps) in new[] { (5, true), (13, false) })
        {
            Run(100);
            Run(62, RightArrow);
            Assert.True(Position.x > 4.0f);
            Run(framesOffTheEdge, RightArrow);
            Sounds();
            Run(1, UpArrow, RightArrow);
            Assert.Equal(jumps, Sounds().Contains("JumpSound"));
            Assert.NotNull(Player);
        }
    }

    [Fact]
    public void KeysChangeForm()
    {
        // Keypad2 selects the parachute, as Alpha2 does. Pressing the form the player already has
        // plays no transform sound.
        Run(1, Keypad2);
        Assert.Equal(PaperguyLogic.Papermode.Parachute, Player.CurrentPapermode);
        Assert.Contains("TransformSound", Sounds());
        Assert.NotNull(Object.FindObjectOfType<ParticlesGoByeBye>());
        Run(1);
        Run(1, Alpha2);
        Assert.DoesNotContain("TransformSound", Sounds());
    }

    [Fact]
    public void OneFormChangePerFrameWithExactlyOneFormColliderEnabled()
    {
        (KeyCode, KeyCode, PaperguyLogic.Papermode)[] steps =
        {
            (Alpha1, Alpha3, PaperguyLogic.Papermode.Plane),
            (Alpha2, Alpha1, PaperguyLogic.Papermode.Bipedal),
            (Alpha4, Alpha2, PaperguyLogic.Papermode.Parachute),
        };
        foreach (var (first, second, mode) in steps)
        {
            // Two form keys in one frame; only one change happens. From bipedal, Alpha1 changes
            // nothing, so Alpha3 gives the plane. From the plane, Alpha1 wins over Alpha2. From
            // bipedal, Alpha2 wins over Alpha4.
            Run(1, first, second);
            Run(1);
            Assert.Equal(mode, Player.CurrentPapermode);
            var colliders = new[] { Player.BipedalCollision, Player.PlaneCollision, Player.ParachuteCollision, Player.BoatCollision };
            // The boat collider is expected off in every step, because no step picks the boat.
            Assert.Equal(new[] { mode == PaperguyLogic.Papermode.Bipedal, mode == PaperguyLogic.Papermode.Plane, mode == PaperguyLogic.Papermode.Parachute, false }, colliders.Select(c => c.enabled));
        }
    }

    [Fact]
    public void ThePlaneFliesAlongItsNoseFasterInADive()
    {
        Run(1, Alpha3);
        Run(1);
        // After one frame as a plane, horizontal speed is 7.5 to two decimal places. Over the next
        // ten frames the sink speeds up by more than 0.4.
        Assert.Equal(7.5f, Body.velocity.x, 2);
        float sink = Body.velocity.y;
        Run(10);
        Assert.True(Body.velocity.y < sink - 0.4f);
        // Holding right for 15 frames tips the nose straight down: horizontal speed falls to about
        // 0 and the fall reaches -12.5 to -14.
        Run(15, RightArrow);
        Run(1);
        Assert.Equal(0.0f, Body.velocity.x, 2);
        Assert.InRange(Body.velocity.y, -14.0f, -12.5f);
    }

    [Fact]
    public void TheParachuteFallsSlowlyAndDriftsWithTheArrows()
    {
        // The parachute opens 20 frames into a jump. Twenty frames later the fall has slowed to
        // between -1 and -2.5.
        Run(1, UpArrow);
        Run(20);
        Run(1, Alpha2);
        Run(20);
        Assert.InRange(Body.velocity.y, -2.5f, -1.0f);
        Run(10, RightArrow);
        Assert.True(Body.velocity.x > 1.5f);
    }

    [Fact]
    public void TheBoatFloatsSailsAndJumpsOutWhereOtherFormsDie()
    {
        // The boat is taken mid-jump over level two's water, settles within 60 frames, and then
        // holds y between -1.5 and -1.3 for 40 frames.
        ToLevelTwo();
        Run(40, RightArrow);
        Run(1, UpArrow, RightArrow);
        Run(10, RightArrow);
        Run(1, Alpha4, RightArrow);
        Run(60);
        for (int i = 0; i < 40; i++)
        {
            Run(1);
            Assert.InRange(Position.y, -1.5f, -1.3f);
        }
        float x = Position.x;
        Run(20, LeftArrow);
        Assert.True(Position.x < x - 0.5f);
        Run(20);
        // A plane hop followed by a return to the boat leaves the player above -1.0, where a jump
        // press gives no jump sound. Back on the water 60 frames later, the jump works.
        Run(1, Alpha3);
        Run(10, RightArrow);
        Run(1, Alpha4);
        Assert.True(Position.y > -1.0f);
        Sounds();
        Run(1, UpArrow);
        Assert.DoesNotContain("JumpSound", Sounds());
        Run(60);
        Run(1, UpArrow);
        Run(10);
        Assert.Contains("JumpSound", Sounds());
        Assert.True(Position.y > -0.5f);
        Run(60);
        // Two frames after switching to bipedal form on the water, the death sound has played.
        Run(1, Alpha1);
        Run(2);
        Assert.Contains("DeathSound", Sounds());
    }

    [Fact]
    public void AFlameKillsThePlaneAndAWaterfallTheBoatAndEachDeathReloadsTheLevel()
    {
        var player = Player;
        Run(10, LeftArrow);
        Run(1, Alpha3);
        Run(30);
        // The held reference compares equal to null once the player object is destroyed.
        Assert.True(player == null);
        Assert.Contains("DeathSound", Sounds());
        Assert.NotNull(Object.FindObjectOfType<ParticlesGoByeBye>());
        Run(30);
        // Thirty frames after the death, a fresh bipedal player stands at the entrance.
        Assert.Equal((0.0f, 0.05f, PaperguyLogic.Papermode.Bipedal), (Position.x, Position.y, Player.CurrentPapermode));

        ToLevelTwo();
        player = Player;
        Run(1, UpArrow);
        Run(1, Alpha4);
        Run(60, LeftArrow);
        Assert.True(player == null);
        Assert.Contains("DeathSound", Sounds());
    }

    [Fact]
    public void RRestartsOnlyWithAPlayerAndEscapeQuits()
    {
        var player = Player;
        Run(1, R);
        Assert.True(player == null);
        Assert.Contains("DeathSound", Sounds());
        var entrance = Object.FindObjectOfType<Entrance>();
        Run(1);
        // With no player present, R does nothing: no death sound, and the same Entrance object
        // remains, so the level was not reloaded.
        Run(1, R);
        Assert.DoesNotContain("DeathSound", Sounds());
        Assert.Same(entrance, Object.FindObjectOfType<Entrance>());
        Run(30);
        Assert.NotNull(Player);
        Assert.False(Application.hasQuit);
        Run(1, Escape);
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void AHintBoxTypesItsHintWhileTheDialogFadesInAndOut()
    {
        // Sounds clears the log on every check, so the loop stops on the frame whose output holds
        // the hint sound, or after 100 frames.
        for (int i = 0; i < 100 && !Sounds().Contains("HintSound"); i++)
        {
            Run(1, RightArrow);
        }
        Run(3);
        var hint = Object.FindObjectOfType<Hintbox>().HintText;
        // Three frames in, three characters have been typed and the dialog alpha is 0.3.
        Assert.Equal((hint.Substring(0, 3), 0.3f), (Scene.Dialog.text, MathF.Round(Scene.Dialog.color.a, 2)));
        Run(60);
        Assert.Equal((hint, 1.0f), (Scene.Dialog.text, Scene.Dialog.color.a));
        Run(60, RightArrow);
        Assert.Equal(0.0f, Scene.Dialog.color.a);
    }

    [Fact]
    public void TheTitleFadesInOverASecondAndOutBetweenFourAndFive()
    {
        Run(1, R);
        Run(24);
        // Twenty-four frames after R restarts the level, the title alpha is 0.5. By frame 124 it
        // is almost 1, by frame 224 it is about 0.5 again, and by frame 254 it is 0.
        Assert.Equal(0.5f, Scene.Title.color.a, 2);
        Run(100);
        Assert.True(Scene.Title.color.a > 0.97f);
        Run(100);
        Assert.Equal(0.5f, Scene.Title.color.a, 1);
        Run(30);
        Assert.Equal(0.0f, Scene.Title.color.a);
    }

    [Fact]
    public void TheExitRemovesThePlayerKeepsItsTrailAndLoadsTheNextLevel()
    {
        // The trail is fetched before the exit, so it can still be checked after the player is
        // gone. It survives, detached from any parent, with its emission turned off.
        var trail = Player.transform.FindChild("Trail");
        ReachExit();
        Assert.Contains("ExitSound", Sounds());
        Assert.True(Player == null && trail != null && trail.parent == null);
        Assert.False(trail.GetComponent<ParticleSystem>().emission.enabled);
        // The exit effect appears where the player left, between x = 11 and x = 12.
        Assert.InRange(Object.FindObjectOfType<ParticlesGoByeBye>().transform.position.x, 11.0f, 12.0f);
        Run(80);
        Assert.Equal("Wet Paper", Scene.Title.text);
        Assert.NotNull(Player);
    }

    [Fact]
    public void NothingLoadsPastTheLastLevel()
    {
        ToLevelTwo();
        ReachExit();
        Assert.Contains("ExitSound", Sounds());
        // Two hundred frames after the last level's exit, the title is unchanged and no player has
        // spawned.
        Run(200);
        Assert.Equal("Wet Paper", Scene.Title.text);
        Assert.Null(Player);
    }

    [Fact]
    public void AFormChangeEffectRemovesItselfOnceItsParticlesFinish()
    {
        Run(1, Alpha2);
        var effect = Object.FindObjectOfType<ParticlesGoByeBye>();
        // The effect still exists 45 frames after the change and is gone by frame 55.
        Run(45);
        Assert.True(effect != null);
        Run(10);
        Assert.True(effect == null);
    }
}
