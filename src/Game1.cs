/*
 * Runs a lunar lander game as a state machine on gameState: splash, menu, options, play and game
 * over, with a quit screen inside play. Each Update reads input once, may OR stick directions into
 * D-pad or shoulder bits, and passes the result to the object for the current state; Draw renders
 * the same state. Most state changes wait until the confirming button is no longer the only one
 * held, so one press is not read twice. Lander and background share state through ldr.myBKG and
 * ldr.pd, and high score saving goes through StaticVariables.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;

namespace MyLanderObj
{
    public class Game1 : Game
    {
        // settings for displaying graphics
        const int defWidth = 1280;
        const int defHeight = 720;

        const short SPLASH = 1;
        const short OPTION = 2;
        const short GAME = 3;
        const short MENU = 4;
        const short GAME_OVER = 5;


        GraphicsDeviceManager graphics;
        GraphicsDevice device;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Objects built in Initialize and given content in LoadContent; the lander and background
        /// persist across rounds, and ldr.Initialize resets the lander for each new one.
        /// </summary>
        Background bkg;
        Lander ldr;
        Input inp;
        SplashScreen splash;
        Menu menuObj;
        OptionScreen option;
        Quit myQuit;
        CE_HighScore highScore;

        int screenWidth;
        int screenHeight;

        bool bPaused;
        bool bAdvanced;
        bool bQuit;
        public short gameState;
        int iVibrateCnt;
        SoundEffect sndMusic;
        SoundEffectInstance seiMusic;
        public PlayerIndex pI;
        private GameOverScreen gameOver;
        /// <summary>
        /// Set once Start is no longer exactly held on the quit screen; cleared on state changes
        /// and during play, so the next quit screen again waits for Start to be released.
        /// </summary>
        bool bReleased;
        // The flight time saved when the quit screen opens, kept across frames for Continue.
        Single elapsedTime;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Guide calls made by the menu and by Update need the gamer services component to be
            // running.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            Guide.SimulateTrialMode = false;
        }

        protected override void Initialize()
        {
            bkg = new Background();
            ldr = new Lander();
            // The lander keeps a reference to the background; Update later feeds ldr.iBkgScroll
            // and ldr.pd back into bkg.Update.
            ldr.myBKG = bkg;
            inp = new Input();
            highScore = new CE_HighScore();
            splash = new SplashScreen();
            option = new OptionScreen();
            menuObj = new Menu();
            bPaused = false;
            bAdvanced = false;
            bQuit = false;
            gameState = SPLASH;
            myQuit = new Quit();
            bReleased = false;
            // base.Initialize calls LoadContent, so every object LoadContent touches must already
            // exist here.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
 
            device = graphics.GraphicsDevice;
            graphics.PreferredBackBufferWidth = defWidth;
            graphics.PreferredBackBufferHeight = defHeight;
            graphics.IsFullScreen = false;
            graphics.ApplyChanges();
            Window.Title = "My Lunar Lander";
            // 1280x720 is only requested; the sizes handed on are read back from the device after
            // ApplyChanges, so the background and lander get whatever size was actually set.
            screenWidth = device.PresentationParameters.BackBufferWidth;
            screenHeight = device.PresentationParameters.BackBufferHeight;
            bkg.screenHeight = screenHeight;
            bkg.screenWidth = screenWidth;
            bkg.myDevice = device;
            bkg.LoadContent(Content);
            ldr.screenHeight = screenHeight;
            ldr.screenWidth = screenWidth;
            ldr.myDevice = device;
            ldr.LoadContent(Content);
            ldr.landerScaleFactor = 40.0f;
            ldr.pd.bRotate = false;
            splash.LoadContent(Content);
            menuObj.LoadContent(Content);
            option.LoadContent(Content);
            myQuit.LoadContent(Content);
            sndMusic = Content.Load<SoundEffect>("Music");
            seiMusic = sndMusic.CreateInstance();
            gameOver = new GameOverScreen();
            gameOver.LoadContent(Content);
        }

        protected override void UnloadContent()
        {
            // Unload any non ContentManager content here
        }

        protected override void Update(GameTime gameTime)
        {
            seiMusic.Volume = 0.5f;
            seiMusic.Play();
            // Input is read once here; cases may OR extra bits into inp.inpButton or call GetInput
            // again, and the ORed bits last only until inpButton is read again.
            inp.GetInput();
            switch (gameState)
            {
                case SPLASH:
                    if (!splash.done)
                    {
                        splash.Update();
                    }
                    else
                    {
                        // The splash screen reports which controller it detected; input is re-read
                        // from that pad so the release test below uses it.
                        inp.ctlNum = splash.iCtlUsed;
                        inp.GetInput();
                        // Leaves for the menu on the first frame inpButton is not exactly Start,
                        // so a held Start is not seen by the menu.
                        if (inp.inpButton != Input.XINPUT_GAMEPAD_START)
                        {
                            menuObj.done = false;
                            gameState = MENU;
                            bReleased = false;
                            pI = PlayerIndex.One;
                            // PlayerIndex.One is 0, so controller numbers 1 to 4 map to One to
                            // Four; ctlNum 3 gives One + 2 = Three. The menu uses
                            // StaticVariables.pIndex for its marketplace calls.
                            pI += inp.ctlNum - 1;
                            StaticVariables.pIndex = pI;
                        }
                    }
                    break;
                case MENU:
                    // menuObj.bQuit is set after the exit item is confirmed with Y; Exit is
                    // requested, but the rest of this case still runs this frame.
                    if (menuObj.bQuit)
                    {
                        this.Exit();
                    }
                    if (menuObj.done == false)
                    {
                        // The left stick's Y is turned into D-pad bits so the menu can be driven
                        // by the stick: Y = -0.6 adds DPAD_DOWN, 0.6 adds DPAD_UP, and values
                        // within ±0.25 add nothing.
                        if (inp.fLeftJoystickY < -0.25)
                        {
                            inp.inpButton |= Input.XINPUT_GAMEPAD_DPAD_DOWN;
                        }
                        else if (inp.fLeftJoystickY > 0.25)
                        {
                            inp.inpButton |= Input.XINPUT_GAMEPAD_DPAD_UP;
                        }
                        menuObj.Update(inp.inpButton);
                    }
                    else if (inp.inpButton != Input.XINPUT_GAMEPAD_A)
                    {
                        // After the menu reports done, this waits for A to stop being the only
                        // button held, then sets up the option screen fresh.
                        bAdvanced = menuObj.bAdvanced;
                        option.done = false;
                        option.bMenu = false;
                        gameState = OPTION;
                        bReleased = false;
                    }
                    break;
                case OPTION:
                    if (!option.done && !option.bMenu)
                    {
                        // The stick X beyond ±0.25 is mapped to the shoulder bits, which switch
                        // the mode.
                        if (inp.fLeftJoystickX < -0.25)
                        {
                            inp.inpButton |= Input.XINPUT_GAMEPAD_LEFT_SHOULDER;
                        }
                        else if (inp.fLeftJoystickX > 0.25)
                        {
                            inp.inpButton |= Input.XINPUT_GAMEPAD_RIGHT_SHOULDER;
                        }
                        option.Update(inp.inpButton);
                    }
                    else if (option.done)
                    {
                        // Play starts once A is not exactly held, with bAdvanced taken from the
                        // option screen and a freshly initialized lander.
                        if (inp.inpButton != Input.XINPUT_GAMEPAD_A)
                        {
                            bAdvanced = option.bAdvanced;
                            gameState = GAME;
                            bReleased = false;
                            ldr.Initialize();
                        }
                    }
                    else if (option.bMenu)
                    {
                        if (inp.inpButton != Input.XINPUT_GAMEPAD_B)
                        {
                            gameState = MENU;
                            bReleased = false;
                            menuObj.done = false;
                        }
                    }
                    break;
                case GAME:
                    // The quit test uses equality, so Back or Start count only when alone: Start
                    // together with A gives 0x1010, not 0x0010, and does not open the quit screen.
                    // A disconnected pad opens it regardless of buttons.
                    int kButton = inp.inpButton;
                    // Back, Start or a disconnected gamepad opens the quit screen. The elapsed
                    // flight time is saved so Continue can restore it, and the motors stop until
                    // play sets them again.
                    if (    (kButton == Input.XINPUT_GAMEPAD_BACK) || 
                            (!GamePad.GetState(pI).IsConnected) || 
                            (kButton == Input.XINPUT_GAMEPAD_START))
                    {
                        bQuit = true;
                        elapsedTime = ldr.elapsedTime;
                        inp.VibrateOff();
                    }
 
                        // While bQuit holds, this block sets bPaused, so the play block below is
                        // skipped this frame unless a quit screen choice clears bPaused first.
                        if (bQuit)
                        {
                            // ignore start button so held down start doesn't exit the quit screen
                            // only will detect start button release
                            if ((inp.inpButton == Input.XINPUT_GAMEPAD_START) && !bReleased)
                            {
                                break;
                            }
                            bReleased = true;
                            bPaused = true;
                            if (inp.fLeftJoystickY < -0.25)
                            {
                                inp.inpButton |= Input.XINPUT_GAMEPAD_DPAD_DOWN;
                            }
                            else if (inp.fLeftJoystickY > 0.25)
                            {
                                inp.inpButton |= Input.XINPUT_GAMEPAD_DPAD_UP;
                            }
                            // The quit screen gets the same stick-to-D-pad mapping as the menu;
                            // its bNewGame, bQuit, bSave and bContinue flags are then read below.
                            myQuit.Update(inp.inpButton);
                            // New Game waits until the button is none of A, Start or B alone, then
                            // resets the lander and quit screen and returns to the option screen
                            // with its flags cleared.
                            if (myQuit.bNewGame && (inp.inpButton != Input.XINPUT_GAMEPAD_A) && 
                                (inp.inpButton != Input.XINPUT_GAMEPAD_START) && (inp.inpButton != Input.XINPUT_GAMEPAD_B))
                            {
                                ldr.Initialize();
                                myQuit.Reset();
                                bPaused = false;
                                bQuit = false;
                                bAdvanced = menuObj.bAdvanced;
                                option.done = false;
                                option.bMenu = false;
                                gameState = OPTION;
                                bReleased = false;
                                menuObj.done = false;
                            }
                            if (myQuit.bQuit)
                            {
                                // Quit resets the lander and quit screen, clears bAdvanced and
                                // returns to the menu without waiting for a button release.
                                ldr.Initialize();
                                myQuit.Reset();
                                bPaused = false;
                                bReleased = false;
                                bQuit = false;
                                bAdvanced = false;
                                gameState = MENU;
                                menuObj.done = false;
                            }
                            if (myQuit.bSave && !myQuit.bSaved)
                            {
                                // The score is handed over through StaticVariables.pScore before
                                // the argument-less SaveBestTimes call; bSaved stops a second save
                                // if the quit screen raises bSave again.
                                StaticVariables.pScore = ldr.Score;
                                CE_HighScore.SaveBestTimes();
                                myQuit.bSave = false;
                                myQuit.bSaved = true;
                            }
                            if (myQuit.bContinue && (inp.inpButton != Input.XINPUT_GAMEPAD_A))
                            {
                                // Continue restores the flight time captured when the quit screen
                                // opened, once A is not exactly held, and play resumes in this
                                // same frame because bPaused is now false.
                                ldr.elapsedTime = elapsedTime;
                                myQuit.Reset();
                                bPaused = false;
                                bQuit = false;
                            }
                            // Input is read again, dropping the D-pad bits ORed in above, so a
                            // play step that runs this frame after Continue works from fresh
                            // input.
                            inp.GetInput();
                        }
                        if (!bPaused) 
                        {
                            bReleased = false;
                            // The background updates first, from the lander's scroll and state
                            // left by the previous frame; the lander then takes this frame's
                            // input.
                            bkg.Update(gameTime, ldr.iBkgScroll, ldr.pd);
                            // As on the option screen, stick X beyond ±0.25 adds a shoulder bit;
                            // the raw left stick X and right stick Y also go to ldr.Update.
                            if (inp.fLeftJoystickX < -0.25)
                            {
                                inp.inpButton |= Input.XINPUT_GAMEPAD_LEFT_SHOULDER;
                            }
                            else if (inp.fLeftJoystickX > 0.25)
                            {
                                inp.inpButton |= Input.XINPUT_GAMEPAD_RIGHT_SHOULDER;
                            }
                            device = graphics.GraphicsDevice;
                            ldr.Update(gameTime, inp.inpButton, bAdvanced, device, inp.fLeftJoystickX,inp.fRightJoystickY);
                            if (seiMusic.State == SoundState.Stopped)
                            {
                                seiMusic.Volume = 0.5f;
                                seiMusic.Play();
                            }
                            else
                            {
                                seiMusic.Resume();
                            }
                            // vibration
                            if (!ldr.pd.IsAlive)
                            {
                                // A crash vibrates both motors at 0.7 for 20 frames, about a third
                                // of a second at XNA's default 60 updates per second, then stops
                                // until the counter is cleared.
                                if (iVibrateCnt < 20)
                                {
                                    inp.VibrateOn(0.7f);
                                    iVibrateCnt++;

                                }
                                else
                                {
                                    inp.VibrateOff();
                                }
                            }
                            else if (ldr.pd.bLanded)
                            {
                                if (iVibrateCnt < 10)
                                {
                                    inp.VibrateOn(0.3f);
                                    iVibrateCnt++;

                                }
                                else
                                {
                                    inp.VibrateOff();
                                }
                            }
                            else if (ldr.pd.thrustOn)
                            {
                                // Main thrust drives only the left motor and is tested before side
                                // thrust, so with both firing only the left motor runs.
                                inp.VibrateLeftOn(0.07f);
                            }
                            else if ((ldr.bLeftThrust) || (ldr.bRightThrust))
                            {
                                inp.VibrateRightOn(0.12f);
                            }
                            else
                            {
                                // Only this branch clears the counter, so a new crash or landing
                                // burst needs at least one frame in none of the other states
                                // first.
                                iVibrateCnt = 0;
                                inp.VibrateOff();
                            }
                            // suspend game play while the guide is shown
                            if (Guide.IsVisible)
                            {
                                bPaused = true;
                            }
                            // game over logic
                            if (ldr.iGameOverScreen == 1)
                            {
                                gameOver.done = false;
                                gameOver.retry = false;
                                gameOver.bFirstTime = true;
                                gameOver.iChoice = 1;
                                gameState = GAME_OVER;
                            }
                        }
                        else if (!Guide.IsVisible)
                        {
                            // bPaused is cleared when the guide is hidden; while the quit screen
                            // is open, its block sets bPaused again each frame, so play stays
                            // stopped.
                            bPaused = false;
                        }
                    break;
                case GAME_OVER:
                    // With a score of 0 the game over screen is not updated at all, and the next
                    // branch leaves on the first frame whose button is not X or Start alone.
                    if (!gameOver.done && (ldr.Score > 0))
                    {
                        StaticVariables.pScore = ldr.Score;
                        gameOver.score = ldr.Score;
                        if (inp.fLeftJoystickY < -0.25)
                        {
                            inp.inpButton |= Input.XINPUT_GAMEPAD_DPAD_DOWN;
                        }
                        else if (inp.fLeftJoystickY > 0.25)
                        {
                            inp.inpButton |= Input.XINPUT_GAMEPAD_DPAD_UP;
                        }
                        gameOver.Update(inp.inpButton);
                    }
                    else if ((inp.inpButton != Input.XINPUT_GAMEPAD_X) && (inp.inpButton != Input.XINPUT_GAMEPAD_START))
                    {
                        if (gameOver.retry)
                        {
                            ldr.Initialize();
                            gameState = GAME;
                        }
                        else
                        {
                            menuObj.done = false;
                            gameState = MENU;
                        }
                    }
                    break;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws only the current state's screen in one SpriteBatch pass; in GAME the quit screen
        /// replaces the background and lander instead of overlaying them.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.MidnightBlue);
            
            spriteBatch.Begin();
            switch (gameState)
            {
                case SPLASH:
                    splash.Draw(spriteBatch);
                    break;
                case MENU:
                    menuObj.Draw(spriteBatch);
                    break;
                case OPTION:
                    option.Draw(spriteBatch);
                    break;
                case GAME:
                    if (bQuit)
                    {
                        myQuit.Draw(spriteBatch);
                    }
                    else
                    {
                        bkg.Draw(spriteBatch, gameTime);
                        ldr.Draw(spriteBatch, gameTime, inp.fRightJoystickY);
                    }
                    break;
                case GAME_OVER:
                    gameOver.Draw(spriteBatch);
                    break;
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }

}
