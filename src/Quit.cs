/*
 * Runs the pause menu: Update is fed a button bitmask each frame, and Draw paints the items with
 * the selected one in Coral. Pressing A alone on an item marks it, and releasing A completes it.
 * The completed item either raises one of the public flags for the caller or opens the marketplace
 * or sign-in screen. D-pad up and down move the selection with wrap-around and a debounce,
 * skipping Save once bSaved is set and offering Purchase only in trial mode. The flags stay set
 * until Reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MyLanderObj
{
    /// <summary>
    /// Pause menu. Items are numbered 1 to 5 by the constants below, which Update and Draw
    /// share.
    /// </summary>
    class Quit
    {
        const int MAX_NUM_MENU_ITEMS = 5;
        const int RESUME_CHOICE_NUMBER = 1;
        const int NEW_CHOICE_NUMBER = 2;
        const int MENU_CHOICE_NUMBER = 3;
        const int SAVE_CHOICE_NUMBER = 4;
        const int BUY_CHOICE_NUMBER = 5;

        // exit flag
        public bool bQuit;

        // restart flag
        public bool bNewGame;

        // continue flag
        public bool bContinue;

        // save flag
        public bool bSave;

        // did we already save this game?
        public bool bSaved;
         
        // Selection

        int iChoice;

        // debounce delay
        int iDebounce;

        // our menu choice
        int iSaveChoice;
        /// <summary>
        /// Each of these phase fields is 0 when idle, 1 while A is held on that item and 2 once A
        /// is released; Update acts on 2 and sets the field back to 0.
        /// </summary>
        int iMenuChoice;
        int iResumeChoice;
        int iNewGameChoice;
        int iPurchaseChoice;

        /// <summary>
        /// Highest selectable item in full mode: 4, or 3 when bSaved, so Purchase and then Save
        /// fall off the end of the wrap.
        /// </summary>
        int iMaxItems;

        

        // The SpriteFont onscreen (Notice, we are not using a Texture2D)
        private SpriteFont font;

        /// <summary>
        /// Larger font used only for the Game Paused title.
        /// </summary>
        SpriteFont font24;

        // Have a different texture for the loading screen
        Texture2D splashTexture;

        /// <summary>
        /// Called by LoadContent; clears every output flag and phase field and selects Resume.
        /// </summary>
        public void Reset()
        {
            bQuit = false;
            bNewGame = false;
            bContinue = false;

            bSave = false;
            bSaved = false;

            iChoice = RESUME_CHOICE_NUMBER;
            iDebounce = 0;

            iSaveChoice = 0;
            iMenuChoice = 0;
            iResumeChoice = 0;
            iNewGameChoice = 0;
            iPurchaseChoice = 0;

            iMaxItems = MAX_NUM_MENU_ITEMS;
        }

        public void LoadContent(ContentManager theContentManager)
        {
            // load the mySpriteFont
            font = theContentManager.Load<SpriteFont>("LucidaSans20");

            font24 = theContentManager.Load<SpriteFont>("LucidaSans24");
            splashTexture = theContentManager.Load<Texture2D>("LanderMenuScreen");

            Reset();
        }

        public void Update(int button)
        {
           // A new press is taken only while no item is pending, and only when the mask equals
           // Buttons.A exactly, so A held with any other button is ignored, unlike the D-pad bit
           // tests below.
           if ((iPurchaseChoice == 0) &&
               (iMenuChoice == 0) &&
               (iResumeChoice == 0) &&
               (iNewGameChoice == 0) &&
               (iSaveChoice == 0))
           {
               if (button == (int)Buttons.A)
               {
                   switch (iChoice)
                   {
                       case RESUME_CHOICE_NUMBER:
                           iResumeChoice = 1;
                           break;

                       case NEW_CHOICE_NUMBER:
                           iNewGameChoice = 1;
                           break;

                       case MENU_CHOICE_NUMBER:
                           iMenuChoice = 1;
                           break;

                       case SAVE_CHOICE_NUMBER:
                           iSaveChoice = 1;
                           break;

                       case BUY_CHOICE_NUMBER:
                           // Purchase can only be started in trial mode.
                           if (Guide.IsTrialMode)
                               iPurchaseChoice = 1;
                           break;

                       default:
                           break;
                   }
               }
           }
           else // we selected an iitem and are waiting for the "Release"
           {
               // Any mask other than exactly A counts as the release, including A held together
               // with another button.
               if (button != (int)Buttons.A)
               {
                   if (iPurchaseChoice == 1)
                   {
                       iPurchaseChoice = 2;
                   }
                   else if (iMenuChoice == 1)
                   {
                       iMenuChoice = 2;
                   }
                   else if (iNewGameChoice == 1)
                   {
                       iNewGameChoice = 2;
                   }
                   else if (iSaveChoice == 1)
                   {
                       iSaveChoice = 2;
                   }
                   else if (iResumeChoice == 1)
                   {
                       iResumeChoice = 2;
                   }
               }
           };

            // re-initialize
            if (iMenuChoice == 2)
            {
                // bQuit, bNewGame and bContinue are left set for the caller; only the phase
                // counter is cleared.
                bQuit = true;
                iMenuChoice = 0;
                
            }

            if (iNewGameChoice == 2)
            {
                bNewGame = true;
                iNewGameChoice = 0;
            }

            if (iResumeChoice == 2)
            {
                bContinue = true;
                iResumeChoice = 0;
            }

            if (iPurchaseChoice == 2)
            {
                
                if (Guide.IsTrialMode)
                {
                    // When StaticVariables.CanBuyGame allows it for this player the marketplace
                    // opens; otherwise the sign-in guide is shown with one pane and online
                    // profiles only. Exceptions from either call are discarded.
                    if (StaticVariables.CanBuyGame(StaticVariables.pIndex))
                    {
                        try
                        {
                           Guide.ShowMarketplace(StaticVariables.pIndex);
                        }
                        catch 
                        {
                            
                        }
                       
                    }
                    else
                    {
                        try
                        {
                            Guide.ShowSignIn(1, true);
                        }
                        catch 
                        {
                            
                        }
                    }
                }

                // After a purchase attempt the selection returns to Resume.
                iPurchaseChoice = 0;
                iChoice = RESUME_CHOICE_NUMBER;

                while (button == (int)Buttons.A)
                { 
                }
            }

            if (iSaveChoice == 2)
            {
                // bSave asks the caller to save, and bSaved is not set here. The selection moves
                // to Resume in full mode or to Purchase in trial mode.
                bSave = true;
                iSaveChoice = 0;
                if (!Guide.IsTrialMode)
                {
                    iChoice = RESUME_CHOICE_NUMBER;
                }
                else
                {
                    iChoice = BUY_CHOICE_NUMBER;
                }

                while (button == (int)Buttons.A)
                {
                }
            }
          
            // After a move iDebounce is 10, and the next 10 calls only count it down, so the
            // selection moves at most once every 11 calls while the pad is held.
            if (iDebounce == 0)
           {
                iMaxItems = MAX_NUM_MENU_ITEMS;
                
                if (!Guide.IsTrialMode)
                {
                    iMaxItems--;

                    if (bSaved == true)
                        iMaxItems--;

                    if ((button & (int)Buttons.DPadUp) != 0)
                    {
                        iDebounce = 10;

                        // Up from Resume wraps to the last item, 4 or 3.
                        if (iChoice == RESUME_CHOICE_NUMBER)
                            iChoice = iMaxItems;
                        else
                            iChoice--;
                    }

                    if ((button & (int)Buttons.DPadDown) != 0)
                    {
                        iDebounce = 10;

                        // Down from the last item wraps back to Resume; with bSaved, 3 goes to 1.
                        if (iChoice == iMaxItems)
                            iChoice = RESUME_CHOICE_NUMBER;
                        else
                            iChoice++;
                    }
                }
                else
                {
                    
                    
                    // In trial mode all five slots are reachable except Save when bSaved: up from
                    // Resume goes to Purchase, up from Purchase goes to Return to the Menu when
                    // saved, and down from Return to the Menu then skips Save to reach Purchase.
                    if ((button & (int)Buttons.DPadUp) != 0)
                    {
                        iDebounce = 10;

                        if (iChoice == (RESUME_CHOICE_NUMBER))
                            iChoice = MAX_NUM_MENU_ITEMS;
                        else if (iChoice == MAX_NUM_MENU_ITEMS)
                        {
                            if (bSaved == true)
                                iChoice = MAX_NUM_MENU_ITEMS - 2;
                            else
                                iChoice--;
                        }
                        else
                            iChoice--;
                    }

                    if ((button & (int)Buttons.DPadDown) != 0)
                    {
                        iDebounce = 10;

                        if (iChoice == MAX_NUM_MENU_ITEMS)
                            iChoice = RESUME_CHOICE_NUMBER;
                        else
                        {
                            iChoice++;
                            if(bSaved == true)
                            {
                                if(iChoice == SAVE_CHOICE_NUMBER)
                                    iChoice++;
                            }
                        }
                    }

                }
           }
            else
           {
               iDebounce--;
           }
        }

        public void Draw(SpriteBatch sb)
        {
            sb.GraphicsDevice.Clear(Color.Fuchsia);

            sb.Draw(splashTexture, Vector2.Zero, Color.White);

            sb.DrawString(font24, "Game Paused", new Vector2(120, 300), Color.Red);

            Color color;

            // Once saved, Save Score is drawn grey whatever the selection, and navigation already
            // skips it.
            if(bSaved == true)
            {
                sb.DrawString(font, "Save Score", new Vector2(120, 550), Color.Gray);
            }
            else
            {
                if (iChoice == SAVE_CHOICE_NUMBER)
                {
                    color = Color.Coral;
                }
                else
                {
                    color = Color.Chartreuse;
                }

                sb.DrawString(font, "Save Score", new Vector2(120, 550), color);
            }

            // Items are placed by fixed position, not in this code order: Resume at y 400, New
            // Game 450, Return 500, Save 550 and Purchase 600, matching choice numbers 1 to 5.
            if (iChoice == MENU_CHOICE_NUMBER)
            {
                color = Color.Coral;
            }
            else
            {
                color = Color.Chartreuse;
            }

            sb.DrawString(font, "Return to the Menu", new Vector2(120, 500), color);

            if (iChoice == RESUME_CHOICE_NUMBER)
            {
                color = Color.Coral;
            }
            else
            {
                color = Color.Chartreuse;
            }

            sb.DrawString(font, "Resume Game", new Vector2(120, 400), color);

            if (iChoice == NEW_CHOICE_NUMBER)
            {
                color = Color.Coral;
            }
            else
            {
                color = Color.Chartreuse;
            }

            sb.DrawString(font, "New Game", new Vector2(120, 450), color);

            // Purchase Game appears only in trial mode, matching the navigation rules in Update.
            if (Guide.IsTrialMode)
            {
                if (iChoice == BUY_CHOICE_NUMBER)
                {
                    color = Color.Coral;
                }
                else
                {
                    color = Color.Chartreuse;
                }

                sb.DrawString(font, "Purchase Game", new Vector2(120, 600), color);
            }
        }

    }
}
