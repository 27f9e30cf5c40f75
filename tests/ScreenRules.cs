/*
 * Tests the game's menu, option, pause and game-over screens and its high-score file.
 * Single-screen tests load a game for one frame, take a screen from a private field by reflection
 * and call its Update with gamepad button masks. End-to-end tests queue pad steps that Play runs
 * one frame at a time through the game's own loop. Every test begins with Create, which resets the
 * statics and gives a fresh storage folder. Guide.FullVersionForTest is switched partway through
 * some tests to compare item counts between the trial and full versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using MyLanderObj;
using Xunit;
using static TestGame;

/// <summary>
/// Navigation in the menu, option, pause and game-over screens, and the high-score list.
/// </summary>
public class ScreenRules
{
    /// <summary>
    /// Bit masks as Update takes them; a test ORs two of them, as A | LB, to hold both buttons in
    /// one update.
    /// </summary>
    const int UP = Input.XINPUT_GAMEPAD_DPAD_UP, DOWN = Input.XINPUT_GAMEPAD_DPAD_DOWN;
    const int A = Input.XINPUT_GAMEPAD_A, B = Input.XINPUT_GAMEPAD_B, Y = Input.XINPUT_GAMEPAD_Y;
    const int START = Input.XINPUT_GAMEPAD_START;
    const int LB = Input.XINPUT_GAMEPAD_LEFT_SHOULDER, RB = Input.XINPUT_GAMEPAD_RIGHT_SHOULDER;

    [Fact]
    public void Menu_wraps_over_six_items_in_the_trial_and_five_in_the_full_version()
    {
        Menu menu = Get<Menu>(Loaded(), "menuObj");
        // Press makes one update with the button and then ten empty ones. UP from the starting
        // item wraps to the last item, which is 6 in the trial.
        Press(menu.Update, UP);
        Assert.Equal(6, Get<int>(menu, "iChoice"));
        Press(menu.Update, DOWN);
        Assert.Equal(1, Get<int>(menu, "iChoice"));

        // On the same menu, the full version has one item fewer, so UP from 1 wraps to 5 and DOWN
        // from 5 wraps back to 1.
        Guide.FullVersionForTest = true;
        Press(menu.Update, UP);
        Assert.Equal(5, Get<int>(menu, "iChoice"));
        Press(menu.Update, DOWN);
        Assert.Equal(1, Get<int>(menu, "iChoice"));
    }

    [Fact]
    public void A_held_direction_moves_the_menu_once_every_eleven_updates()
    {
        Menu menu = Get<Menu>(Loaded(), "menuObj");
        // DOWN is never released here. The first update moves from 1 to 2, and the next move comes
        // only on the twelfth update, so eleven updates leave the choice at 2.
        for (int i = 0; i < 11; i++)
            menu.Update(DOWN);
        Assert.Equal(2, Get<int>(menu, "iChoice"));
        menu.Update(DOWN);
        Assert.Equal(3, Get<int>(menu, "iChoice"));
    }

    [Fact]
    public void In_the_full_version_Exit_is_item_five_and_Y_quits_only_once_A_armed_it()
    {
        Menu menu = Get<Menu>(Loaded(), "menuObj");
        Guide.FullVersionForTest = true;
        // Y is pressed before A has armed it; the check after the wrap to item 5 shows it did not
        // quit.
        menu.Update(Y);
        Press(menu.Update, UP);
        Assert.False(menu.bQuit);
        // Output captures console writes, so an empty string shows that A on Exit asked for no
        // sign-in.
        string said = Output(() => menu.Update(A));
        Assert.Equal("", said);
        menu.Update(Y);
        Assert.True(menu.bQuit);
    }

    [Fact]
    public void Options_toggle_on_either_shoulder_and_a_held_one_toggles_every_eleven_updates()
    {
        OptionScreen option = Get<OptionScreen>(Loaded(), "option");
        // LB and RB each flip bAdvanced once, and Press's empty updates release the button between
        // the two.
        Press(option.Update, LB);
        Assert.True(option.bAdvanced);
        Press(option.Update, RB);
        Assert.False(option.bAdvanced);
        // After the flip back to false, the first of these held updates turns it on again and the
        // next flip comes on the twelfth.
        for (int i = 0; i < 11; i++)
            option.Update(LB);
        Assert.True(option.bAdvanced);
        option.Update(LB);
        Assert.False(option.bAdvanced);
    }

    [Fact]
    public void Options_take_A_and_B_only_when_pressed_alone()
    {
        OptionScreen option = Get<OptionScreen>(Loaded(), "option");
        // A button ORed with a shoulder is a different mask, so neither update sets done or bMenu.
        option.Update(A | LB);
        option.Update(B | LB);
        Assert.False(option.done || option.bMenu);
        option.Update(A);
        Assert.True(option.done);
        option.Update(B);
        Assert.True(option.bMenu);
    }

    [Fact]
    public void Pause_acts_on_A_only_once_it_is_released()
    {
        Quit quit = Get<Quit>(Loaded(), "myQuit");
        // While A stays held, bContinue does not change; the first update with no buttons acts on
        // it.
        quit.Update(A);
        quit.Update(A);
        Assert.False(quit.bContinue);
        quit.Update(0);
        Assert.True(quit.bContinue);
    }

    [Fact]
    public void Pause_wraps_over_five_items_in_the_trial_and_four_in_the_full_version_skipping_a_saved_score()
    {
        Quit quit = Get<Quit>(Loaded(), "myQuit");
        // UP wraps to 5, then three DOWN presses go 1, 2, 3.
        Press(quit.Update, UP);
        Assert.Equal(5, Get<int>(quit, "iChoice"));
        Press(quit.Update, DOWN);
        Press(quit.Update, DOWN);
        Press(quit.Update, DOWN);
        // With bSaved set, item 4 is skipped in both directions: DOWN from 3 lands on 5, and UP
        // from 5 lands on 3.
        quit.bSaved = true;
        Press(quit.Update, DOWN);
        Assert.Equal(5, Get<int>(quit, "iChoice"));
        Press(quit.Update, UP);
        Assert.Equal(3, Get<int>(quit, "iChoice"));

        quit.Reset();
        Guide.FullVersionForTest = true;
        Press(quit.Update, UP);
        Assert.Equal(4, Get<int>(quit, "iChoice"));
        Press(quit.Update, DOWN);
        // In the full version 4 is the last item, so with a saved score UP from 1 skips it and
        // lands on 3.
        quit.bSaved = true;
        Press(quit.Update, UP);
        Assert.Equal(3, Get<int>(quit, "iChoice"));
    }

    [Fact]
    public void Save_Score_in_the_pause_screen_saves_once_then_moves_to_Purchase_which_asks_for_sign_in()
    {
        Game1 game = Create();
        Quit quit = null;
        List<Func<bool>> down = new List<Func<bool>>();
        // Adds one step group per DOWN press, for items 2 to 4: hold, wait until iChoice reaches
        // the item, release, then wait twelve frames so the next hold does not count as a repeat.
        for (int choice = 2; choice <= 4; choice++)
        {
            // A for loop shares one variable across its iterations, so without this copy every
            // lambda would compare with the value choice has after the loop.
            int wanted = choice;
            // quit is still null when these lambdas are built; they read it only when run, after
            // an earlier step has assigned it.
            down.AddRange(new[] { Pad("DOWN 1"), () => Get<int>(quit, "iChoice") == wanted, Pad("DOWN 0"), Frames(12) });
        }
        // Splash to menu, two A presses into a game, then the score is set to 1700 and the pause
        // screen captured. BACK pauses, three DOWN presses reach item 4, and A saves and moves the
        // choice to 5. The final A on 5 asks for sign-in.
        string said = Output(() => Play(game, Join(ToMenu(game), PressA(), PressA(), new Func<bool>[] {
            () => game.gameState == GAME,
            () => { Get<Lander>(game, "ldr").Score = 1700; quit = Get<Quit>(game, "myQuit"); return true; },
            Pad("BACK 1"), () => Get<bool>(game, "bQuit"), Pad("BACK 0"), Frames(3) },
            down.ToArray(), PressA(), new Func<bool>[] { () => quit.bSaved && Get<int>(quit, "iChoice") == 5 },
            PressA())));
        Assert.Contains("sign-in asked", said);
        // The file holds exactly one entry of 1700, saved under Guest.
        Assert.Single(ReadHighScores(), h => h.Score == 1700 && h.PlayerName == "Guest");
    }

    [Fact]
    public void Start_pauses_too_and_New_Game_opens_the_options_and_Return_to_the_Menu_the_menu()
    {
        Game1 game = Create();
        Quit quit = null;
        // START pauses just as BACK does. Item 2 with A opens OPTION and A there returns to GAME.
        // BACK pauses again, UP wraps to 5, then 4, then 3, and A there returns to MENU.
        Play(game, Join(ToMenu(game), PressA(), PressA(), new Func<bool>[] {
            () => game.gameState == GAME && (quit = Get<Quit>(game, "myQuit")) != null,
            Pad("START 1"), () => Get<bool>(game, "bQuit"), Pad("START 0"), Frames(3),
            Pad("DOWN 1"), () => Get<int>(quit, "iChoice") == 2, Pad("DOWN 0") },
            PressA(), new Func<bool>[] { () => game.gameState == OPTION },
            PressA(), new Func<bool>[] { () => game.gameState == GAME,
            Pad("BACK 1"), () => Get<bool>(game, "bQuit"), Pad("BACK 0"),
            Pad("UP 1"), () => Get<int>(quit, "iChoice") == 5, Pad("UP 0"), Frames(12),
            Pad("UP 1"), () => Get<int>(quit, "iChoice") == 4, Pad("UP 0"), Frames(12),
            Pad("UP 1"), () => Get<int>(quit, "iChoice") == 3, Pad("UP 0") },
            PressA(), new Func<bool>[] { () => game.gameState == MENU }));
    }

    [Fact]
    public void Game_over_with_a_score_saves_it_and_Start_on_Play_Again_flies_a_new_lander()
    {
        Game1 game = Create();
        Lander lander = null;
        // Only the score is set; the steps wait for the game to reach GAME_OVER, move the choice
        // to item 3, and expect START to bring back GAME.
        Play(game, Join(ToMenu(game), PressA(), PressA(), new Func<bool>[] {
            () => game.gameState == GAME && (lander = Get<Lander>(game, "ldr")) != null,
            () => { lander.Score = 500; return true; },
            () => game.gameState == GAME_OVER,
            Pad("DOWN 1"), () => Get<GameOverScreen>(game, "gameOver").iChoice == 2, Pad("DOWN 0"), Frames(12),
            Pad("DOWN 1"), () => Get<GameOverScreen>(game, "gameOver").iChoice == 3, Pad("DOWN 0"),
            Pad("START 1"), Frames(3), Pad("START 0"), () => game.gameState == GAME }));
        // The new flight's lander is alive and its score is back to 0, while the 500 from the last
        // flight is in the high-score list.
        Assert.True(lander.pd.IsAlive);
        Assert.Equal(0, lander.Score);
        Assert.Contains(500, CE_HighScore.highScores.Select(h => h.Score));
    }

    [Fact]
    public void Game_over_offers_three_items_in_the_trial_and_two_in_the_full_version()
    {
        GameOverScreen gameOver = Get<GameOverScreen>(Loaded(), "gameOver");
        gameOver.bFirstTime = false;
        Press(gameOver.Update, UP);
        Assert.Equal(3, gameOver.iChoice);

        gameOver.iChoice = 1;       // as Game1 sets it for each game over
        Guide.FullVersionForTest = true;
        Press(gameOver.Update, UP);
        Assert.Equal(2, gameOver.iChoice);
        Press(gameOver.Update, DOWN);
        Assert.Equal(1, gameOver.iChoice);
        // START acts on release; on item 1 in the full version it ends the screen without a retry.
        gameOver.Update(START);
        gameOver.Update(0);
        Assert.True(gameOver.done);
        Assert.False(gameOver.retry);
    }

    [Fact]
    public void Purchase_on_game_over_asks_for_sign_in_once_Start_is_released()
    {
        GameOverScreen gameOver = Get<GameOverScreen>(Loaded(), "gameOver");
        gameOver.bFirstTime = false;
        // While START stays held, nothing is printed. The release update on the starting item asks
        // for sign-in and leaves the screen open.
        Assert.Equal("", Output(() => { gameOver.Update(START); gameOver.Update(START); }));
        Assert.Contains("sign-in asked", Output(() => gameOver.Update(0)));
        Assert.False(gameOver.done);
    }

    [Fact]
    public void A_score_goes_above_the_first_lower_entry_so_a_tie_does_not_displace_and_a_low_one_is_left_out()
    {
        Loaded();
        CE_HighScore.GetHighScores();
        StaticVariables.pScore = 1600;
        // 1600 ties an existing 1600, so it goes below that entry and takes fourth place under
        // Guest.
        CE_HighScore.SaveBestTimes();
        Assert.Equal(new[] { "player 1", "player 1", "player 1", "Guest", "player 1" },
            CE_HighScore.highScores.Take(5).Select(h => h.PlayerName));

        // 100 is below every entry, so the list keeps these same ten scores.
        StaticVariables.pScore = 100;
        CE_HighScore.SaveBestTimes();
        Assert.Equal(new[] { 2000, 1800, 1600, 1600, 1400, 1200, 1000, 800, 600, 400 },
            CE_HighScore.highScores.Select(h => h.Score));
    }

    [Fact]
    public void An_existing_high_score_file_loads_as_it_is()
    {
        Loaded();
        var mine = new List<CE_HighScore.HighScoreData> {
            new CE_HighScore.HighScoreData { PlayerName = "ace", Score = 9000 },
            new CE_HighScore.HighScoreData { PlayerName = "rookie", Score = 10 } };
        // Writes the list with the serializer type the game reads, to the path HighScoresFile
        // builds under this test's storage root.
        Directory.CreateDirectory(Path.GetDirectoryName(HighScoresFile));
        using (FileStream file = File.Create(HighScoresFile))
            new XmlSerializer(mine.GetType()).Serialize(file, mine);

        // The entries load in file order and number, with nothing added.
        Assert.Equal(new[] { "ace", "rookie" }, CE_HighScore.GetHighScores().Select(h => h.PlayerName));
    }

    [Fact]
    public void A_score_file_that_cannot_be_read_or_written_fails_with_its_message_and_is_not_retried_for_ever()
    {
        Loaded();
        Directory.CreateDirectory(Path.GetDirectoryName(HighScoresFile));
        // Content that is not XML loads as an empty list, and the save that follows sets strE and
        // leaves the file unchanged.
        File.WriteAllText(HighScoresFile, "not xml");
        Assert.Empty(CE_HighScore.GetHighScores());
        StaticVariables.strE = null;
        StaticVariables.pScore = 1600;
        CE_HighScore.SaveBestTimes();
        Assert.NotNull(StaticVariables.strE);
        Assert.Equal("not xml", File.ReadAllText(HighScoresFile));

        Loaded();
        // With a folder at the file's path, GetHighScores still returns ten entries and sets strE.
        Directory.CreateDirectory(HighScoresFile);      // a folder where the file goes
        Assert.Equal(10, CE_HighScore.GetHighScores().Count);
        Assert.NotNull(StaticVariables.strE);
    }

    [Fact]
    public void The_terrain_file_loads_as_columns_of_sixty_bytes_of_row_bits()
    {
        // 60 bytes per column, in one flat array; in each checked column, bytes 55 to 59 are 255
        // and the rest are 0. For column 1234, that range is indexes 74095 to 74099.
        Background bkg = Get<Background>(Loaded(), "bkg");
        foreach (int column in new[] { 0, 1234, 3199 })
            for (int k = 0; k < 60; k++)
                Assert.Equal(k >= 55 ? 255 : 0, bkg.terrainContourOne[column * 60 + k]);
    }
}
