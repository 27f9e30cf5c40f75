/*
 * Runs the main menu: Update moves a highlight with D-pad bits and, on A, finishes the menu, opens
 * the high score, instruction or credits screen, offers a purchase in trial mode, or arms exit,
 * which Y then confirms. Game1 reads done and bQuit after each call. Draw shows the active
 * sub-screen in place of the list, and it also clears a pending exit when the highlight leaves
 * that item, so the two methods share that flag.
 */
using System;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace MyLanderObj
{
    class Menu
    {
        /// <summary>
        /// Six items including the trial purchase entry; LoadContent and Update drop this to five
        /// when not in trial mode.
        /// </summary>
        private const int MAX_NUM_MENU_ITEMS = 6;
        public bool done;
        public bool bAdvanced;
        public bool bDemo;

        Texture2D menuScreen;
        SpriteFont font;
        /// <summary>
        /// Highlighted item, 1 to iMaxItems: 1 play, 2 high scores, 3 instructions, 4 credits, then
        /// purchase and exit in trial mode, or exit at 5 otherwise.
        /// </summary>
        int iChoice;
        /// <summary>
        /// Calls left before the D-pad can move the highlight again.
        /// </summary>
        int iDebounce;

        private InstructionScreen instr;
        /// <summary>
        /// Sub-screen step: 0 not shown, 1 waiting for A to stop being the only button held, 2
        /// shown and receiving input. The high score and credits counters work the same way.
        /// </summary>
        private int iInstructionScreen;
        
        private HighScoreScreen hiScore;
        private int iHiScoreScreen;

        private CreditsScreen credits;
        private int iCreditsScreen;

        private int iMaxItems;
        /// <summary>
        /// Set when the exit item is chosen with A; Y then sets bQuit. Draw clears it whenever the
        /// highlight is not on the exit item.
        /// </summary>
        bool bExit;
        public bool bQuit;

        public void LoadContent(ContentManager theContentManager)
        {
            font = theContentManager.Load<SpriteFont>("LucidaSans20");
            menuScreen = theContentManager.Load<Texture2D>("LanderMenuScreen");
            done = false;
            bAdvanced = false;
            bDemo = false;
            iChoice = 1;
            iDebounce = 0;
            bExit = false;
            bQuit = false;
            instr = new InstructionScreen();
            instr.LoadContent(theContentManager);
            iInstructionScreen = 0;
            hiScore = new HighScoreScreen();
            hiScore.LoadContent(theContentManager);
            iHiScoreScreen = 0;
            credits = new CreditsScreen();
            credits.LoadContent(theContentManager);
            iCreditsScreen = 0;
            iMaxItems = MAX_NUM_MENU_ITEMS;
            // Outside trial mode the purchase item is not offered, so the list ends at 5.
            if (!Guide.IsTrialMode) iMaxItems--;
        }

        public void Update(int button)
        {
            // Only when no sub-screen is active do A or Y act on the menu; otherwise the first
            // matching sub-screen step in the chain below handles the button.
            if ((iInstructionScreen == 0) && (iHiScoreScreen == 0) && (iCreditsScreen == 0))
            {
                // while menu is shown
                if (button == Input.XINPUT_GAMEPAD_A)
                {
                    // A is compared for equality, so A pressed together with any other button does
                    // nothing here.
                    switch (iChoice)
                    {
                        case 1: // Start Game
                            done = true;
                            break;
                        case 2: // High Scores
                            hiScore.done = false;
                            iHiScoreScreen = 1;
                            break;
                        case 3: // Instructions
                            instr.done = false;
                            iInstructionScreen = 1;
                            break;
                        case 4: // credits
                            credits.done = false;
                            iCreditsScreen = 1;
                            break;
                        case 5: // Exit
                            // Item 5 in trial mode opens the marketplace if
                            // StaticVariables.CanBuyGame allows it for the pad chosen at the
                            // splash screen, otherwise the sign-in dialog; exceptions from either
                            // Guide call are dropped and the highlight returns to the top.
                            if (Guide.IsTrialMode)
                            {
                                if ( StaticVariables.CanBuyGame(StaticVariables.pIndex))
                                {
                                    try
                                    {
                                        Guide.ShowMarketplace(StaticVariables.pIndex);
                                    }
                                    catch (Exception e)
                                    {
                                        // ignore
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        Guide.ShowSignIn(1,true);   // To Buy Game
                                    }
                                    catch (Exception e)
                                    {
                                        // ignore
                                    }
                                }
                                iChoice = 1;    // return to top of menu
                                break;
                            }
                            else
                            {
                                bExit = true;
                                break;
                            }
                        // Item 6 only exists in trial mode, where it is the exit item.
                        case 6:
                            if (Guide.IsTrialMode)
                            {
                                bExit = true;
                            }
                            break;
                    }
                }
                if ((button == Input.XINPUT_GAMEPAD_Y) && bExit)
                {
                    // Y counts only while the highlight is on the exit item for the current mode,
                    // 5 normally or 6 in trial.
                    if (((iChoice == 5) && !Guide.IsTrialMode)
                        || ((iChoice == 6) && Guide.IsTrialMode))
                    {
                        bQuit = true;
                    }
                }
            }
            else if (iInstructionScreen == 1)
            {
                // while instructions are displayed
                if (button != Input.XINPUT_GAMEPAD_A)
                {
                    // The A that opened the screen is still held on this frame, so the sub-screen
                    // only starts receiving input after it is let go.
                    iInstructionScreen = 2;
                }
            }
            else if (iInstructionScreen == 2)
            {
                // Control returns to the menu once the instruction screen sets its done flag; the
                // same pattern follows for high scores and credits.
                instr.Update(button);
                if (instr.done)
                {
                    iInstructionScreen = 0;
                }
            }
            else if (iHiScoreScreen == 1)
            {
                // while high scores are displayed
                if (button != Input.XINPUT_GAMEPAD_A)
                {
                    iHiScoreScreen = 2;
                }
            }
            else if (iHiScoreScreen == 2)
            {
                hiScore.Update(button);
                if (hiScore.done)
                {
                    iHiScoreScreen = 0;
                }
            }
            else if (iCreditsScreen == 1)
            {
                // while credits are displayed
                if (button != Input.XINPUT_GAMEPAD_A)
                {
                    iCreditsScreen = 2;
                }
            }
            else if (iCreditsScreen == 2)
            {
                credits.Update(button);
                if (credits.done)
                {
                    iCreditsScreen = 0;
                }
            }
            // This block runs on every call, including while a sub-screen is shown, and uses bit
            // tests, so a D-pad bit counts even with other buttons held. Holding down moves one
            // step per 11 calls: the move sets 10, ten calls count it to 0, and the eleventh moves
            // again.
            if (iDebounce == 0)
            {
                iMaxItems = MAX_NUM_MENU_ITEMS;
                if (!Guide.IsTrialMode) iMaxItems--;
                if ((button & Input.XINPUT_GAMEPAD_DPAD_UP) != 0)
                {
                    iDebounce = 10; // debounce button
                    // Moving past either end wraps: up from 1 goes to iMaxItems (5 or 6), and down
                    // from iMaxItems goes to 1.
                    if (iChoice == 1)
                    {
                        iChoice = iMaxItems;
                    }
                    else
                    {
                        iChoice--;
                    }
                }
                if ((button & Input.XINPUT_GAMEPAD_DPAD_DOWN) != 0)
                {
                    iDebounce = 10; // debounce button
                    if (iChoice == iMaxItems)
                    {
                        iChoice = 1;
                    }
                    else
                    {
                        iChoice++;
                    }
                }
            }
            else {
                iDebounce--;
            }
        }

        /// <summary>
        /// A shown sub-screen (step 2) is drawn instead of the menu; at step 1 the menu is still
        /// drawn.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            if (iInstructionScreen == 2)
            {
                instr.Draw(sb);
                return;
            }
            if (iHiScoreScreen == 2)
            {
                hiScore.Draw(sb);
                return;
            }
            if (iCreditsScreen == 2)
            {
                credits.Draw(sb);
                return;
            }
            sb.GraphicsDevice.Clear(Color.Yellow);
            sb.Draw(menuScreen, Vector2.Zero, Color.White);
            sb.DrawString(font, "MENU", new Vector2(350 - 230, 300), Color.Chartreuse);
            Color colr;
            if (iChoice == 1)
            {
                colr = Color.Coral;
            }
            else {
                colr = Color.Chartreuse;
            }
            // Items are drawn at x = 400 - 230 = 170, 50 pixels apart from y = 350 downward; the
            // exit item sits at y 600 in trial mode and 550 otherwise.
            sb.DrawString(font, "Play Game", new Vector2(400 - 230, 700 - 350), colr);
            if (iChoice == 2)
            {
                colr = Color.Coral;
            }
            else
            {
                colr = Color.Chartreuse;
            }
            sb.DrawString(font, "High Scores", new Vector2(400 - 230, 700 - 300 ), colr);
            if (iChoice == 3)
            {
                colr = Color.Coral;
            }
            else
            {
                colr = Color.Chartreuse;
            }
            sb.DrawString(font, "Instructions ", new Vector2(400 - 230, 700 - 250), colr);
            if (iChoice == 4)
            {
                colr = Color.Coral;
            }
            else
            {
                colr = Color.Chartreuse;
            }
            sb.DrawString(font, "Credits", new Vector2(400 - 230, 700 - 200), colr);
            if ( Guide.IsTrialMode)
            {
                if (iChoice == 5)
                {
                    colr = Color.Coral;
                }
                else
                {
                    colr = Color.Chartreuse;
                }
                sb.DrawString(font, "Purchase Game", new Vector2(400 - 230, 700 - 150), colr);
                if (iChoice == 6)
                {
                    colr = Color.Coral;
                }
                else
                {
                    colr = Color.Chartreuse;
                    // Clearing bExit here drops a pending exit as soon as the highlight leaves the
                    // exit item, so Update's Y test needs a new A on that item.
                    bExit = false;  // reset exit
                }
                sb.DrawString(font, "EXit ", new Vector2(400 - 230, 700 - 100), colr);
                if (bExit)
                {
                    sb.DrawString(font, "Press Y to Exit", new Vector2( 400 - 150, 700 - 100), Color.Chartreuse);
                }
            }
            else
            {
                if (iChoice == 5)
                {
                    colr = Color.Coral;
                }
                else
                {
                    colr = Color.Chartreuse;
                    bExit = false;  // reset exit
                }
                sb.DrawString(font, "EXit ", new Vector2(400 - 230, 700 - 150), colr);
                if (bExit)
                {
                    sb.DrawString(font, "Press Y to Exit", new Vector2(400 - 150, 700 - 150), Color.Chartreuse);
                }
            }
        }
    }
}
