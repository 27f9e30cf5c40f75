using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using MyLanderObj;
using Xunit;

// The tests share MonoGame's statics (the sound system, the gamepad list) and the game's own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Makes Game1 instances for the tests, each with fresh storage and statics, and runs the game's
/// own loop with the stand-in pad.
/// </summary>
static class TestGame
{
    public const short SPLASH = 1, OPTION = 2, GAME = 3, MENU = 4, GAME_OVER = 5;

    // MonoGame's sound system cannot start twice in one process, so no game is disposed.
    static readonly List<Game1> games = new List<Game1>();
    static readonly string[] controls =
        "A B X Y BACK START LB RB LS RS UP DOWN LEFT RIGHT LX LY RX RY LT RT".Split(' ');

    public static Game1 Create()
    {
        if (games.Count > 0)
            games[games.Count - 1].Content.Unload();
        StorageDevice.Root = Path.Combine(Path.GetTempPath(), "lander-tests", Guid.NewGuid().ToString());
        CE_HighScore.highScores = new List<CE_HighScore.HighScoreData>();
        CE_HighScore.device = null;
        CE_HighScore.result = null;
        StaticVariables.pScore = 0;
        StaticVariables.pIndex = PlayerIndex.One;
        StaticVariables.strE = null;
        Guide.FullVersionForTest = false;
        Game1 game = new Game1();
        if (games.Count == 0)
            VirtualGamePad.AttachWhenReady();
        games.Add(game);
        return game;
    }

    /// <summary>
    /// A game after one frame: its content is loaded and its screens are wired as Game1 does.
    /// </summary>
    public static Game1 Loaded()
    {
        Game1 game = Create();
        game.RunOneFrame();
        return game;
    }

    /// <summary>
    /// A loaded game's lander, reset as Game1 does when a flight starts.
    /// </summary>
    public static Lander Flight(bool full = false)
    {
        Game1 game = Loaded();
        Guide.FullVersionForTest = full;
        Lander lander = Get<Lander>(game, "ldr");
        lander.Initialize();
        return lander;
    }

    public static string HighScoresFile
    {
        get { return Path.Combine(StorageDevice.Root, "Lander", "HighScores.xml"); }
    }

    public static List<CE_HighScore.HighScoreData> ReadHighScores()
    {
        using (FileStream file = File.OpenRead(HighScoresFile))
            return (List<CE_HighScore.HighScoreData>)new XmlSerializer(typeof(List<CE_HighScore.HighScoreData>)).Deserialize(file);
    }

    /// <summary>
    /// Runs the game's loop until every step is done (then it exits) or the game exits by itself.
    /// Each frame runs the current step until it returns true; pad lines take effect a frame later.
    /// </summary>
    public static void Play(Game1 game, params Func<bool>[] steps)
    {
        game.IsFixedTimeStep = false;
        game.Components.Add(new Script(game, steps));
        try
        {
            game.Run();
        }
        finally
        {
            foreach (string control in controls)
                VirtualGamePad.Apply(control + " 0");
        }
    }

    public static Func<bool> Pad(string line)
    {
        return () => VirtualGamePad.Apply(line);
    }

    public static Func<bool> Frames(int count)
    {
        return () => --count <= 0;
    }

    /// <summary>
    /// Steps from the splash screen to the menu with a Start press on the pad.
    /// </summary>
    public static Func<bool>[] ToMenu(Game1 game)
    {
        return new[] {
            () => GamePad.GetState(PlayerIndex.One).IsConnected,
            Pad("START 1"), Frames(3), Pad("START 0"),
            () => game.gameState == MENU };
    }

    /// <summary>
    /// Presses and releases A, waiting a few frames each way.
    /// </summary>
    public static Func<bool>[] PressA()
    {
        return new[] { Pad("A 1"), Frames(3), Pad("A 0"), Frames(3) };
    }

    public static Func<bool>[] Join(params Func<bool>[][] parts)
    {
        List<Func<bool>> all = new List<Func<bool>>();
        foreach (Func<bool>[] part in parts)
            all.AddRange(part);
        return all.ToArray();
    }

    /// <summary>
    /// One screen update with the button, then ten empty ones so the next press is not debounced.
    /// </summary>
    public static void Press(Action<int> update, int button)
    {
        update(button);
        for (int i = 0; i < 10; i++)
            update(0);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)FieldOf(target, field).GetValue(target);
    }

    public static void Set(object target, string field, object value)
    {
        FieldOf(target, field).SetValue(target, value);
    }

    static FieldInfo FieldOf(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    /// <summary>
    /// Runs what the game prints (the Guide stand-in, the pad's rumble lines) into a string.
    /// </summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    sealed class Script : DrawableGameComponent
    {
        readonly Queue<Func<bool>> steps;
        int frame;

        public Script(Game game, Func<bool>[] steps) : base(game)
        {
            this.steps = new Queue<Func<bool>>(steps);
        }

        public override void Draw(GameTime gameTime)
        {
            if (++frame > 5000)
                throw new TimeoutException("the game did not get through its steps in 5000 frames (" + steps.Count + " left)");
            while (steps.Count > 0 && steps.Peek()())
                steps.Dequeue();
            if (steps.Count == 0)
                Game.Exit();
        }
    }
}
