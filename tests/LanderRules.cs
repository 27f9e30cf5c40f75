/*
 * Drives a Lander directly, calling its Update once per simulated frame, to check flight physics,
 * landing judgement, pad scoring for each round, the trial lock and background scrolling. Fly
 * advances a shared clock by 16 ms per frame, and FlyUntil repeats single frames until a condition
 * holds. Land places the lander just above a chosen terrain column and lets it come down, while
 * LiftOff holds full thrust until the lander leaves the ground. The background tests call
 * Background.Update directly with a PlayerData built for the test.
 */
using System;
using Microsoft.Xna.Framework;
using MyLanderObj;
using Xunit;
using static TestGame;

/// <summary>
/// The lander's physics, landing judgement and scoring, and the background it flies over.
/// </summary>
public class LanderRules
{
    /// <summary>
    /// Every Fly call shares this clock and nothing resets it, so the total game time only grows,
    /// across frames and across tests.
    /// </summary>
    static long clock;

    /// <summary>
    /// Flight frames 16 ms of game time apart, with the pad's bits and sticks as Game1 passes them.
    /// </summary>
    internal static void Fly(Lander lander, int frames, int cmd = 0, float side = 0, float up = 0, bool advanced = false)
    {
        // Each frame passes 16 ms both as the step and as an addition to the running total, with
        // the same button bits and stick values on every frame.
        for (int i = 0; i < frames; i++)
        {
            clock += 16;
            lander.Update(new GameTime(TimeSpan.FromMilliseconds(clock), TimeSpan.FromMilliseconds(16)),
                cmd, advanced, lander.myDevice, side, up);
        }
    }

    internal static void FlyUntil(Lander lander, Func<bool> done, float up = 0, bool advanced = false)
    {
        // The loop stops after 2000 single frames, and the assert that follows then fails the test
        // rather than letting it loop forever.
        for (int i = 0; i < 2000 && !done(); i++)
            Fly(lander, 1, 0, 0, up, advanced);
        Assert.True(done(), "the lander did not get there in 2000 frames");
    }

    /// <summary>
    /// Puts the lander over a terrain column at y 644, dropping gently towards the flat ground
    /// (touched at y 653), and flies it down. Returns the score the landing frame added.
    /// </summary>
    internal static int Land(Lander lander, int column, bool advanced = false, float tilt = 0, float speedY = 0.05f, float speedX = 0)
    {
        // An offset of 330 - column brings that column under X 330; for column 600 the offset is
        // -270.
        lander.myBKG.offset = 330 - column;
        lander.pd.X = 330;
        lander.pd.Y = 644;
        lander.pd.sX = speedX;
        lander.pd.sY = speedY;
        lander.pd.Rotation = tilt;
        lander.pd.RotationMomentum = 0;
        lander.elapsedTime = 3;
        int before = lander.Score;
        // The loop stops on either outcome, landed or dead, and the change in Score is what that
        // touchdown added.
        FlyUntil(lander, () => lander.pd.bLanded || !lander.pd.IsAlive, 0, advanced);
        return lander.Score - before;
    }

    static void LiftOff(Lander lander, bool advanced = false)
    {
        // Full thrust is held until bLanded clears, so the next Land starts from flight.
        FlyUntil(lander, () => !lander.pd.bLanded, 1, advanced);
    }

    [Fact]
    public void Gravity_pulls_the_lander_down_and_the_engine_burns_fuel_only_while_there_is_some()
    {
        Lander lander = Flight();
        Fly(lander, 120);
        Assert.True(lander.pd.sY > 0 && lander.pd.Y > 150);

        Fly(lander, 10, 0, 0, 0.5f);
        // Half thrust burns 0.4 × 0.5 = 0.2 fuel per frame, so 10 frames leave 998.
        Assert.Equal(1000 - 10 * 0.4f * 0.5f, lander.pd.Fuel, 3);

        lander.pd.Fuel = 0;
        float speed = lander.pd.sY;
        // With no fuel, full thrust does nothing: thrustOn stays false, the fall speeds up, and
        // the fuel stays at 0.
        Fly(lander, 10, 0, 0, 1);
        Assert.False(lander.pd.thrustOn);
        Assert.True(lander.pd.sY > speed);
        Assert.Equal(0, lander.pd.Fuel);
    }

    [Fact]
    public void Side_jets_push_the_lander_sideways_in_Basic_and_turn_it_in_Advanced()
    {
        Lander lander = Flight();
        Fly(lander, 10, 0, -1);
        // Full left stick in Basic adds -0.01 to sX each frame, reaching -0.1 after 10 frames, and
        // does not turn the lander.
        Assert.Equal(-0.1f, lander.pd.sX, 3);
        Assert.True(lander.bLeftThrust);
        Assert.Equal(0, lander.pd.Rotation);

        lander = Flight();
        Fly(lander, 10, 0, 1, 0, true);
        Assert.Equal(0, lander.pd.sX);
        Assert.True(lander.pd.RotationMomentum > 0 && lander.pd.Rotation > 0);
    }

    [Fact]
    public void At_the_screen_edges_the_background_scrolls_instead_of_the_lander_moving()
    {
        // Each case gives start X, sX and the expected scroll sign. At 1079.5 drifting right the
        // background scrolls negative, and at 199 drifting left it scrolls positive; in both cases
        // X does not move.
        foreach (float[] c in new[] { new[] { 1079.5f, 0.5f, -1 }, new[] { 199, -0.5f, 1 } })
        {
            Lander lander = Flight();
            lander.pd.X = c[0];
            lander.pd.sX = c[1];
            int scrolled = 0;
            for (int i = 0; i < 6; i++)
            {
                Fly(lander, 1);
                scrolled += lander.iBkgScroll;
            }
            Assert.Equal(c[0], lander.pd.X);
            Assert.Equal((int)c[2], Math.Sign(scrolled));
        }
    }

    [Fact]
    public void Y_levels_the_lander_and_stops_its_drift()
    {
        Lander lander = Flight();
        lander.pd.Rotation = 0.3f;
        lander.pd.RotationMomentum = 0.01f;
        lander.pd.sX = 0.2f;
        // A single frame with the Y bit set zeroes Rotation, RotationMomentum and sX.
        Fly(lander, 1, Input.XINPUT_GAMEPAD_Y, 0, 0, true);
        Assert.Equal(0, lander.pd.Rotation);
        Assert.Equal(0, lander.pd.RotationMomentum);
        Assert.Equal(0, lander.pd.sX);
    }

    [Fact]
    public void Landing_fails_when_too_fast_too_tilted_for_the_mode_or_on_rough_ground()
    {
        Lander lander = Flight();
        // An sY of 0.2 at touchdown is too fast and an sX of -0.4 is too fast sideways. A tilt of
        // 0.4 crashes in Basic but lands in Advanced.
        Land(lander, 600, false, 0, 0.2f);
        Assert.False(lander.pd.IsAlive);

        lander = Flight();
        Land(lander, 600, speedX: -0.4f);
        Assert.False(lander.pd.IsAlive);

        lander = Flight();
        Land(lander, 600, false, 0.4f);
        Assert.False(lander.pd.IsAlive);

        lander = Flight();
        Land(lander, 600, true, 0.4f);
        Assert.True(lander.pd.IsAlive && lander.pd.bLanded);

        // Under the left half of the lander the ground is 8 rows higher.
        lander = Flight();
        // This raises the contour for columns 590 to 599, just left of column 600, which sits
        // under the lander.
        for (int column = 590; column < 600; column++)
            lander.myBKG.terrainContourOne[column * 60 + 54] = 255;
        Land(lander, 600);
        Assert.False(lander.pd.IsAlive);
    }

    [Fact]
    public void A_pad_scores_once_per_round_and_never_twice_running_and_thrust_lifts_off()
    {
        Lander lander = Flight(full: true);
        int[] pads = { 330, 1080, 1760, 2220, 2770 };
        // Pad n scores 100 × (n + 1) plus the fuel left, and landing again on the pad just used
        // adds 0.
        Assert.Equal(100 + (int)lander.pd.Fuel, Land(lander, pads[0]));
        LiftOff(lander);
        Assert.Equal(0, Land(lander, pads[0]));
        LiftOff(lander);
        Assert.Equal(200 + (int)lander.pd.Fuel, Land(lander, pads[1]));
        LiftOff(lander);
        Assert.Equal(150, Land(lander, pads[0]));       // used this round: scores as ground
        for (int pad = 2; pad < 5; pad++)
        {
            LiftOff(lander);
            Assert.Equal(100 * (pad + 1) + (int)lander.pd.Fuel, Land(lander, pads[pad]));
        }
        LiftOff(lander);
        Fly(lander, 5, 0, 0, 1);
        // Once all five pads are used a new round begins, so pad 0 scores again.
        Assert.Equal(100 + (int)lander.pd.Fuel, Land(lander, pads[0]));
    }

    [Fact]
    public void Advanced_pads_score_1000_per_pad_and_ground_scores_150_or_1500_once_per_100_columns()
    {
        Lander lander = Flight();
        lander.pd.Fuel = 600;
        // In Advanced, pad 1 at column 1080 scores 1000 × 2 plus the 600 fuel, and the fuel is
        // refilled to 1000.
        Assert.Equal(2000 + 600, Land(lander, 1080, true));
        Assert.Equal(1000, lander.pd.Fuel);

        lander = Flight();
        lander.pd.Fuel = 500;
        // Ground scores 150 in Basic and does not refuel. Column 650 lies within 100 columns of
        // 600, so landing there adds 0.
        Assert.Equal(150, Land(lander, 600));
        Assert.Equal(500, lander.pd.Fuel, 0);
        LiftOff(lander);
        Assert.Equal(0, Land(lander, 650));

        lander = Flight();
        Assert.Equal(1500, Land(lander, 600, true));
    }

    [Fact]
    public void The_trial_holds_the_lander_up_past_column_1280_and_the_full_version_does_not()
    {
        foreach (bool full in new[] { false, true })
        {
            Lander lander = Flight(full);
            // Column 1500 is past 1280. The trial holds Y at 375 and sets bDemoLocked, while the
            // full version lets the lander fall.
            lander.myBKG.offset = 330 - 1500;
            lander.pd.X = 330;
            lander.pd.Y = 400;
            lander.pd.sY = 0.1f;
            lander.elapsedTime = 3;
            Fly(lander, 3);
            Assert.Equal(!full, lander.pd.Y == 375 && Get<bool>(lander, "bDemoLocked"));
        }
    }

    [Fact]
    public void A_crash_explodes_and_the_game_over_screen_follows_once_the_explosion_has_burnt_out()
    {
        Lander lander = Flight();
        Land(lander, 600, false, 0, 0.5f);
        Assert.False(lander.pd.IsAlive);
        // The game-over screen is not set after 120 frames but is set within the next 10.
        Fly(lander, 120);
        Assert.Equal(0, lander.iGameOverScreen);
        Fly(lander, 10);
        Assert.Equal(1, lander.iGameOverScreen);
    }

    [Fact]
    public void Background_panels_wrap_round_either_way_and_stay_one_strip()
    {
        foreach (int step in new[] { -1, 1 })
        {
            Background bkg = Get<Background>(Loaded(), "bkg");
            Lander.PlayerData pd = new Lander.PlayerData { Y = 300 };
            // Y 300 is below the 150 line, so only the horizontal steps matter here. After 3200
            // single steps the offset is back at 0, so the strip is 3200 columns, five panels of
            // 640. At step 700 the offset reads 700 one way and 3200 - 700 = 2500 the other way.
            for (int i = 1; i <= 3200; i++)
            {
                bkg.Update(null, step, pd);
                if (i == 700)
                    Assert.Equal(step < 0 ? 2500 : 700, bkg.offset);
                float[] x = new float[5];
                for (int p = 0; p < 5; p++)
                    x[p] = Get<Sprite>(bkg, "mBackground" + new[] { "One", "Two", "Three", "Four", "Five" }[p]).Position.X;
                // After sorting, the panel X values must be 640 apart on every step, so the panels
                // never leave a gap or overlap.
                Array.Sort(x);
                for (int p = 1; p < 5; p++)
                    Assert.Equal(640, x[p] - x[p - 1]);
            }
            Assert.Equal(0, bkg.offset);
        }
    }

    [Fact]
    public void Background_follows_the_lander_above_y_150_and_stops_at_1200()
    {
        Background bkg = Get<Background>(Loaded(), "bkg");
        Sprite panel = Get<Sprite>(bkg, "mBackgroundThree");
        // Each case gives lander Y and expected panel Y. At 100 the panel sits at 150 - 100 = 50.
        // At -1100 it would be 1250 but stops at 1200. At 300, below 150, it stays at 0.
        foreach (float[] c in new[] { new[] { 100f, 50f }, new[] { -1100f, 1200f }, new[] { 300f, 0f } })
        {
            bkg.Update(null, 0, new Lander.PlayerData { Y = c[0] });
            Assert.Equal(c[1], panel.Position.Y);
        }
    }
}
