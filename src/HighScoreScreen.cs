/*
 * Shows the top ten high-score names and scores over the menu backdrop until the player presses B.
 * The first Update starts a score load, and Draw lists entries only after that call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MyLanderObj
{
    class HighScoreScreen
    {
        /// <summary>
        /// Cleared by the first Update and never set back, so the load happens once per instance.
        /// </summary>
        bool bFirstTime = true;
        public bool done;

        // Have a texture to hold the Menu Options
        Texture2D optionScreen;

        private SpriteFont font;

        public void LoadContent(ContentManager theContentManager)
        {

            // load the mySpriteFont
            font = theContentManager.Load<SpriteFont>("LucidaSans20");

            optionScreen = theContentManager.Load<Texture2D>("LanderMenuScreen");

            done = false;

        }

        

        public void Update(int button)
        {
            if (bFirstTime)
            {
                CE_HighScore.GetHighScores();
                bFirstTime = false;
            }

            // exit
            if ((button & (int)Buttons.B) != 0)
            {
                // done is only set here and cleared by LoadContent.
                done = true;
            }
        }

        public void Draw(SpriteBatch sb)
        {
            
            sb.GraphicsDevice.Clear(Color.Black);
            sb.Draw(optionScreen, Vector2.Zero, Color.White);

            
            sb.DrawString(font, "High Scores", new Vector2(120, 300), Color.Chartreuse);

            try
            {
                if (bFirstTime == false)
                {
                    // Rows are 25 pixels apart from y 325, so the tenth lands at 550. An index
                    // past the list's end throws, and the catch shows the loading text instead.
                    for (int i = 0; i < 10; i++)
                    {
                        sb.DrawString(font, CE_HighScore.highScores[i].PlayerName, new Vector2(140, 325+i*25), Color.Chartreuse);
                        sb.DrawString(font, CE_HighScore.highScores[i].Score.ToString(), new Vector2(500, 325+i*25), Color.Chartreuse);
                    }
                    sb.DrawString(font, "Press the B Button to return to the Menu", new Vector2(120, 600), Color.Chartreuse);
                }
            }
            catch(Exception e)
            {
                StaticVariables.strE = e.Message;
                sb.DrawString(font, "Loading... Press B to return to the Menu", new Vector2(120, 600), Color.Chartreuse);
            }
        }

        
    }
}
