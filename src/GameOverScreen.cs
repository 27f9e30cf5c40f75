/*
 * Runs the game-over menu: it shows the score and a highlighted list of choices, and moves the
 * highlight with up and down. A Start press becomes an action that fires only after Start is
 * released. In trial mode the list is Purchase, Menu, Play (iChoice 1 to 3); otherwise it is Menu,
 * Play (1 to 2), and Update and Draw must keep this same numbering. The caller reads done and
 * retry after Update: done alone means return to the menu, and done with retry means play again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyLanderObj
{
    class GameOverScreen
    {
        /// <summary>
        /// Item count in trial mode; LoadContent and Update subtract one when the game is not a
        /// trial, because Purchase Game is then hidden.
        /// </summary>
        const int MAX_NUM_MENU_ITEMS = 3;
        public int score;
        public bool done, retry;
        private Texture2D optionScreen;
        SpriteFont font;
        SpriteFont font24;

        public int iChoice;
        /// <summary>
        /// iPurchaseChoice, iMenuChoice and iPlayChoice each step through 0 (idle), 1 (picked) and
        /// 2 (armed, waiting for Start to be released). Only one of them can be nonzero at a time,
        /// since a choice is only picked while all three are 0.
        /// </summary>
        int iDebounce, iPurchaseChoice, iMenuChoice, iPlayChoice, iMaxItems;
        public bool bFirstTime = true;
        public void LoadContent(ContentManager theContentManager)
        {
            font = theContentManager.Load<SpriteFont>("LucidaSans20");
            font24 = theContentManager.Load<SpriteFont>("LucidaSans24");
            optionScreen = theContentManager.Load<Texture2D>("LanderMenuScreen");
            done = false;
            retry = false;
            iChoice = 1;
            iPurchaseChoice = 0;
            iMenuChoice = 0;
            iPlayChoice = 0;
            iMaxItems = MAX_NUM_MENU_ITEMS;
            if (!Guide.IsTrialMode)
                iMaxItems--;
        }

        public void Update(int button)
        {
            // Best times are saved on the first Update only; this class never sets bFirstTime back
            // to true.
            if (bFirstTime)
            {
                bFirstTime = false;
                CE_HighScore.SaveBestTimes();
            }

            if (iPurchaseChoice == 0 && iMenuChoice == 0 && iPlayChoice == 0)
            {
                // Exact equality, so Start pressed together with any other input bit picks
                // nothing.
                if (button == (int)Input.inputcodes.INP_START)
                {
                    switch (iChoice)
                    {
                        case 1:
                            if (Guide.IsTrialMode)
                                iPurchaseChoice = 1;
                            else
                                iMenuChoice = 1;
                            break;
                        case 2:
                            if (Guide.IsTrialMode)
                                iMenuChoice = 1;
                            else
                                iPlayChoice = 1;
                            break;
                        case 3:
                            iPlayChoice = 1;
                            break;
                        default: break;
                    }
                }
            }
            else
            {
                // Purchase arms only once an Update sees something other than exactly Start, while
                // Menu and Play arm on the very next Update. Example: if Start is held for three
                // frames and then released, Menu is picked on frame 1, armed on frame 2, and fires
                // on frame 4 when the Start bit is clear.
                if (iPurchaseChoice == 1)
                {
                    if (button != (int)Input.inputcodes.INP_START)
                         iPurchaseChoice = 2;
                }
                else if (iMenuChoice == 1)
                    iMenuChoice = 2;
                else if (iPlayChoice == 1)
                    iPlayChoice = 2;
            }

            // We only want the actions to happen once
            // We could have made delays instead of this but this is simpler
            if ((iPurchaseChoice == 2) && ((button & (int)Input.inputcodes.INP_START) == 0))
            {
                // If the game is no longer a trial, nothing opens and the choice just resets. A
                // profile that cannot buy gets the sign-in guide instead of the marketplace, and
                // exceptions from either guide call are swallowed.
                if (Guide.IsTrialMode)
                {
                    if (StaticVariables.CanBuyGame(StaticVariables.pIndex))
                    {
                        try
                        {
                            Guide.ShowMarketplace(StaticVariables.pIndex);
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            Guide.ShowSignIn(1, true);
                        }
                        catch { }
                    }
                }
                iPurchaseChoice = 0;
            }

            if ((iMenuChoice == 2) && ((button & (int)Input.inputcodes.INP_START) == 0))
            {
                // Return to the menu: done is set without retry.
                done = true;
                iMenuChoice = 0;
            }

            if ((iPlayChoice == 2) && ((button & (int)Input.inputcodes.INP_START) == 0))
            {
                done = true;
                retry = true;
                iPlayChoice = 0;
            }

            // Since analog sticks can give more values than just button bits give a debounce variable
            if (iDebounce == 0)
            {
                    // Recomputed on every idle frame, so the wrap limit follows a change in trial
                    // mode.
                    iMaxItems = MAX_NUM_MENU_ITEMS;
                    if (!Guide.IsTrialMode)
                        iMaxItems--;

                if (((button & (int)Input.inputcodes.INP_UP) != 0))
                {
                    // Ten Updates must pass before the next move. Moving up from item 1 wraps to
                    // the last item (3 in trial mode, 2 otherwise).
                    iDebounce = 10;
                    if (iChoice == 1)
                        iChoice = iMaxItems;
                    else
                        iChoice--;
                }
                if (((button & (int)Input.inputcodes.INP_DOWN) != 0))
                {
                    iDebounce = 10;
                    // Moving down from the last item wraps to 1.
                    if (iChoice == iMaxItems)
                        iChoice = 1;
                    else
                        iChoice++;
                }

            }
            else
                iDebounce--;
        }
        /// <summary>
        /// The rows must follow the numbering used in Update: the item at iChoice is drawn in Coral
        /// and the rest in Chartreuse.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            sb.GraphicsDevice.Clear(Color.Black);
            sb.Draw(optionScreen, Vector2.Zero, Color.White);

            sb.DrawString(font24, "Game Over", new Vector2(120, 300), Color.Red);
            sb.DrawString(font, "Score " + score.ToString(), new Vector2(150, 350), Color.Red);

             Color c;
            if (Guide.IsTrialMode)
            {
                if (iChoice == 1)
                    c = Color.Coral;
                else
                    c = Color.Chartreuse;
                sb.DrawString(font, "Purchase Game", new Vector2(120, 450), c);

                if (iChoice == 2)
                    c = Color.Coral;
                else
                    c = Color.Chartreuse;
                sb.DrawString(font, "Return to the Menu", new Vector2(120, 550), c);

                if (iChoice == 3)
                    c = Color.Coral;
                else
                    c = Color.Chartreuse;
                sb.DrawString(font, "Play Again", new Vector2(120, 600), c);
            }
            else
            {
                // Without trial mode, Menu becomes choice 1 and Play choice 2, drawn at the same
                // positions as in trial mode.
                if (iChoice == 1)
                    c = Color.Coral;
                else
                    c = Color.Chartreuse;
                sb.DrawString(font, "Return to the Menu", new Vector2(120, 550), c);

                if (iChoice == 2)
                    c = Color.Coral;
                else
                    c = Color.Chartreuse;
                sb.DrawString(font, "Play Again", new Vector2(120, 600), c);
            }

        }
    }
}
