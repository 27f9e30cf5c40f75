using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyLanderObj;
using Xunit;
using static TestGame;

/// <summary>
/// One test for each thing the game does, through its own screens as Game1 joins them.
/// </summary>
public class GameplayTests
{
    /// <summary>
    /// Wraps a screen's Draw in Begin and End on a new SpriteBatch, so a screen driven by direct
    /// Update calls can still be drawn; an exception thrown while drawing fails the test.
    /// </summary>
    static void Draw(Game1 game, Action<SpriteBatch> draw)
    {
        SpriteBatch sb = new SpriteBatch(game.GraphicsDevice);
        sb.Begin();
        draw(sb);
        sb.End();
    }

    [Fact]
    public void Start_on_the_pad_leaves_the_splash_screen_for_the_menu()
    {
        Game1 game = Create();
        short first = 0;
        // The extra step ahead of ToMenu's steps records gameState before any pad input is sent.
        Play(game, Join(new Func<bool>[] { () => { first = game.gameState; return true; } }, ToMenu(game)));
        Assert.Equal(SPLASH, first);
        Assert.Equal(PlayerIndex.One, game.pI);
        Assert.Equal(PlayerIndex.One, StaticVariables.pIndex);
    }

    [Fact]
    public void Menu_moves_with_the_stick_and_the_d_pad_and_Play_Game_opens_the_options()
    {
        Game1 game = Create();
        Menu menu = null;
        // Play Game is choice 1: stick down moves the menu to 2 and D-pad up moves it back to 1.
        // Each press is released before the next one, and A then opens the option screen.
        Play(game, Join(ToMenu(game), new Func<bool>[] {
            () => (menu = Get<Menu>(game, "menuObj")) != null,
            Pad("LY -1"), () => Get<int>(menu, "iChoice") == 2, Pad("LY 0"),
            Pad("UP 1"), () => Get<int>(menu, "iChoice") == 1, Pad("UP 0") },
            PressA(), new Func<bool>[] { () => game.gameState == OPTION }));
    }

    [Fact]
    public void High_Scores_seeds_ten_defaults_into_empty_storage_shows_them_and_B_returns()
    {
        Game1 game = Loaded();
        Menu menu = Get<Menu>(game, "menuObj");
        // One press down reaches High Scores, and A followed by empty frames opens that screen.
        Press(menu.Update, Input.XINPUT_GAMEPAD_DPAD_DOWN);
        menu.Update(Input.XINPUT_GAMEPAD_A);
        menu.Update(0);
        menu.Update(0);

        List<CE_HighScore.HighScoreData> saved = ReadHighScores();
        // With empty storage, ten defaults are written: i from 1 to 10 gives 2200 - i * 200, so
        // the scores run 2000, 1800 and on down to 200.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => 2200 - i * 200), saved.Select(h => h.Score));
        Assert.All(saved, h => Assert.Equal("player 1", h.PlayerName));
        Assert.Equal(saved.Select(h => h.Score), CE_HighScore.highScores.Select(h => h.Score));
        Draw(game, menu.Draw);
        Assert.Null(StaticVariables.strE);      // set when the rows cannot be drawn

        menu.Update(Input.XINPUT_GAMEPAD_B);
        Assert.Equal(0, Get<int>(menu, "iHiScoreScreen"));
    }

    [Fact]
    public void Instructions_show_the_lines_of_instr_txt_and_B_returns()
    {
        Menu menu = Get<Menu>(Loaded(), "menuObj");
        // Two presses down reach Instructions; after A and one empty frame, iInstructionScreen
        // reads 2, the open state.
        Press(menu.Update, Input.XINPUT_GAMEPAD_DPAD_DOWN);
        Press(menu.Update, Input.XINPUT_GAMEPAD_DPAD_DOWN);
        menu.Update(Input.XINPUT_GAMEPAD_A);
        menu.Update(0);
        Assert.Equal(2, Get<int>(menu, "iInstructionScreen"));

        InstructionScreen instr = Get<InstructionScreen>(menu, "instr");
        string[] lines = File.ReadAllLines("Content/instr.txt");
        Assert.Equal(lines.Length, Get<int>(instr, "iNumLines"));
        // The lines array can hold more slots than the file has lines, so only the first
        // lines.Length entries are compared.
        Assert.Equal(lines, Get<string[]>(instr, "lines").Take(lines.Length));

        menu.Update(Input.XINPUT_GAMEPAD_B);
        Assert.Equal(0, Get<int>(menu, "iInstructionScreen"));
    }

    [Fact]
    public void Credits_show_the_lines_of_credits_txt_with_the_box_art_and_B_returns()
    {
        Game1 game = Loaded();
        Menu menu = Get<Menu>(game, "menuObj");
        for (int i = 0; i < 3; i++)
            Press(menu.Update, Input.XINPUT_GAMEPAD_DPAD_DOWN);
        menu.Update(Input.XINPUT_GAMEPAD_A);
        menu.Update(0);
        Assert.Equal(2, Get<int>(menu, "iCreditsScreen"));

        CreditsScreen credits = Get<CreditsScreen>(menu, "credits");
        string[] lines = File.ReadAllLines("Content/credits.txt");
        Assert.Equal(lines, Get<string[]>(credits, "lines").Take(Get<int>(credits, "iNumLines")));
        // 176 is the width of the box art image, so this shows the credits screen loaded the
        // image.
        Assert.Equal(176, Get<Texture2D>(credits, "boxArt").Width);
        Draw(game, menu.Draw);

        menu.Update(Input.XINPUT_GAMEPAD_B);
        Assert.Equal(0, Get<int>(menu, "iCreditsScreen"));
    }

    [Fact]
    public void Purchase_Game_in_the_trial_menu_asks_the_sign_in_stand_in()
    {
        Menu menu = Get<Menu>(Loaded(), "menuObj");
        // Four presses down reach Purchase Game, which this menu offers because the game is always
        // in trial here.
        for (int i = 0; i < 4; i++)
            Press(menu.Update, Input.XINPUT_GAMEPAD_DPAD_DOWN);
        // Guide.ShowSignIn prints its "sign-in asked" line to standard output, which Output
        // captures; afterwards the menu is back on choice 1.
        string said = Output(() => menu.Update(Input.XINPUT_GAMEPAD_A));
        Assert.Contains("sign-in asked", said);
        Assert.Equal(1, Get<int>(menu, "iChoice"));
    }

    [Fact]
    public void Exit_shows_Press_Y_and_Y_ends_the_program()
    {
        Game1 game = Create();
        Menu menu = null;
        // Up from Play Game wraps to Exit; the game ends its own loop, so the last step never ends.
        Play(game, Join(ToMenu(game), new Func<bool>[] {
            () => (menu = Get<Menu>(game, "menuObj")) != null,
            Pad("UP 1"), () => Get<int>(menu, "iChoice") == 6, Pad("UP 0") },
            PressA(), new Func<bool>[] {
            () => Get<bool>(menu, "bExit"), Pad("Y 1"), () => false }));
        // Y on the exit prompt sets menu.bQuit, which is read after Play has returned.
        Assert.True(menu.bQuit);
    }

    [Fact]
    public void Options_switch_with_the_stick_B_returns_and_A_plays_in_the_chosen_mode()
    {
        Game1 game = Create();
        OptionScreen option = null;
        // LX 1 switches the option screen to Advanced, and B held for three frames returns to the
        // menu. A twice then passes through the option screen into a game, which runs for two
        // frames.
        Play(game, Join(ToMenu(game), PressA(), new Func<bool>[] {
            () => game.gameState == OPTION && (option = Get<OptionScreen>(game, "option")) != null,
            Pad("LX 1"), () => option.bAdvanced, Pad("LX 0"),
            Pad("B 1"), Frames(3), Pad("B 0"), () => game.gameState == MENU },
            PressA(), new Func<bool>[] { () => game.gameState == OPTION },
            PressA(), new Func<bool>[] { () => game.gameState == GAME, Frames(2) }));
        Assert.True(Get<bool>(game, "bAdvanced"));
        Assert.True(Get<Lander>(game, "ldr").pd.bRotate);
    }

    [Fact]
    public void Flight_main_engine_lifts_against_gravity_burns_fuel_and_rumbles()
    {
        Game1 game = Create();
        Lander lander = null;
        float fallen = 0;
        // The lander falls with no input for 120 frames. RY 1 is right stick up, held until sY
        // turns negative, and then the burn goes on for 30 more frames.
        string said = Output(() => Play(game, Join(ToMenu(game), PressA(), PressA(), new Func<bool>[] {
            () => game.gameState == GAME && (lander = Get<Lander>(game, "ldr")) != null,
            Frames(120), () => { fallen = lander.pd.Y; return true; },
            Pad("RY 1"), () => lander.pd.sY < 0, Frames(30) })));
        Assert.True(fallen > 150.01f);
        Assert.True(lander.pd.Y < fallen);
        Assert.InRange(lander.pd.Fuel, 900, 999);
        Assert.Contains("rumble 0.07 0.00", said);
    }

    [Fact]
    public void Gentle_landing_on_a_pad_scores_the_pad_and_the_fuel_and_refuels()
    {
        Lander lander = Flight();
        lander.pd.Fuel = 500;
        // Pad 0 spans terrain columns 272 to 382.
        Assert.Equal(100 + 500, LanderRules.Land(lander, 330));
        // The lander stays alive and landed, the score gains pad 0's 100 plus the 500 fuel left,
        // and the fuel is refilled to 1000.
        Assert.True(lander.pd.IsAlive && lander.pd.bLanded);
        Assert.Equal(100 + 500, lander.Score);
        Assert.Equal(1000, lander.pd.Fuel);
    }

    [Fact]
    public void Crash_shows_no_survivors_then_a_zero_score_game_over_returns_to_the_menu()
    {
        Game1 game = Create();
        Lander lander = null;
        bool sawGameOver = false;
        // The crash happens with no input at all. The last step notes GAME_OVER on any poll that
        // sees it, because the state moves on to MENU by itself.
        Play(game, Join(ToMenu(game), PressA(), PressA(), new Func<bool>[] {
            () => game.gameState == GAME && (lander = Get<Lander>(game, "ldr")) != null,
            () => !lander.pd.IsAlive,
            () => { sawGameOver |= game.gameState == GAME_OVER; return game.gameState == MENU; } }));
        Assert.True(sawGameOver);
        Assert.Equal(0, lander.Score);
    }

    [Fact]
    public void Game_over_saves_the_score_once_and_Start_on_Play_Again_retries()
    {
        Game1 game = Loaded();
        GameOverScreen gameOver = Get<GameOverScreen>(game, "gameOver");
        // bFirstTime makes the screen save pScore. The second Update shows the save happens only
        // once, leaving a single 1500 entry.
        StaticVariables.pScore = 1500;
        gameOver.bFirstTime = true;
        gameOver.Update(0);
        gameOver.Update(0);
        Assert.Equal(1, ReadHighScores().Count(h => h.Score == 1500));

        // Two presses down reach Play Again, and Start followed by an empty frame sets both done
        // and retry.
        Press(gameOver.Update, Input.XINPUT_GAMEPAD_DPAD_DOWN);
        Press(gameOver.Update, Input.XINPUT_GAMEPAD_DPAD_DOWN);
        gameOver.Update(Input.XINPUT_GAMEPAD_START);
        gameOver.Update(0);
        Assert.True(gameOver.done);
        Assert.True(gameOver.retry);
    }

    [Fact]
    public void Back_pauses_the_flight_and_Resume_keeps_the_flight_time()
    {
        Game1 game = Create();
        Lander lander = null;
        float flightTime = 0;
        // After 20 flight frames, BACK sets game.bQuit. elapsedTime is captured at that point and
        // must stay the same over 10 more frames; A on Resume then clears bQuit.
        Play(game, Join(ToMenu(game), PressA(), PressA(), new Func<bool>[] {
            () => game.gameState == GAME && (lander = Get<Lander>(game, "ldr")) != null,
            Frames(20), Pad("BACK 1"), () => Get<bool>(game, "bQuit"),
            () => { flightTime = lander.elapsedTime; return true; },
            Pad("BACK 0"), Frames(10), () => lander.elapsedTime == flightTime },
            PressA(), new Func<bool>[] { () => !Get<bool>(game, "bQuit") }));
        Assert.True(flightTime > 0.3f);
        Assert.True(lander.elapsedTime >= flightTime);
    }

    [Fact]
    public void Save_score_goes_above_the_first_lower_entry_as_Guest_and_rewrites_the_file()
    {
        Loaded();
        CE_HighScore.GetHighScores();
        StaticVariables.pScore = 1500;
        CE_HighScore.SaveBestTimes();

        List<CE_HighScore.HighScoreData> saved = ReadHighScores();
        // 1500 goes above 1400, the first lower entry, at index 3. The list stays ten long, so 200
        // drops off the end.
        Assert.Equal(new[] { 2000, 1800, 1600, 1500, 1400, 1200, 1000, 800, 600, 400 }, saved.Select(h => h.Score));
        // Nobody is ever signed in, so the saved name is Guest.
        Assert.Equal("Guest", saved[3].PlayerName);
        Assert.Equal(saved.Select(h => h.Score), CE_HighScore.highScores.Select(h => h.Score));
    }
}
