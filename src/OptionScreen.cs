/*
 * Lets the player choose Basic or Advanced thruster mode before play and shows what the current
 * mode does. Update flips bAdvanced on a left or right input, sets done for A and sets bMenu for
 * B; the caller reads these flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyLanderObj
{
    class OptionScreen
    {
        public bool done, bMenu, bAdvanced, bDemo;
        private Texture2D optionScreen;
        SpriteFont font;
        int iDebounce;

        public void LoadContent(ContentManager theContentManager)
        {
            font = theContentManager.Load<SpriteFont>("LucidaSans20");
            optionScreen = theContentManager.Load<Texture2D>("LanderMenuScreen");
            done = false;
            bAdvanced = false;
            bDemo = false;
            iDebounce = 0;
        }
        public void Update(int button)
        {

            // Since analog sticks can give more values than just button bits give a debounce variable
            if (iDebounce == 0)
            {
                // The counter reloads on every check, whether or not anything is pressed, so left
                // and right are sampled once every 11 Updates. Holding the stick therefore flips
                // the mode once per 11 Updates.
                iDebounce = 10;
                if (((button & (int)Input.inputcodes.INP_LEFT_BUTTON) != 0) ||
                     ((button & (int)Input.inputcodes.INP_RIGHT_BUTTON) != 0))
                    bAdvanced = !bAdvanced;
            }
            else
                iDebounce--;

            // A and B are compared exactly, so they count only when pressed alone, and they are
            // checked on every Update outside the debounce.
            if (button == (int)Input.inputcodes.INP_BUTTON_A)
                done = true;

            if (button == (int)Input.inputcodes.INP_BUTTON_B)
                bMenu = true;
        }
        public void Draw(SpriteBatch sb)
        {
            sb.GraphicsDevice.Clear(Color.Yellow);
            sb.Draw(optionScreen, Vector2.Zero, Color.White);

            sb.DrawString(font, "Use the Left Joystick to switch Modes", new Vector2(120, 350), Color.Chartreuse);
            sb.DrawString(font, "Mode: ", new Vector2(170, 400), Color.Chartreuse);

            string s, s2;
            // bAdvanced picks both the mode name and its one-line description.
            if (bAdvanced)
            {
                s = "Advanced";
                s2 = "Side Thrusters Rotate Lander";
            }
            else
            {
                s = "Basic";
                s2 = "Side Thrusters Move Lander Laterally";
            }

            sb.DrawString(font, s, new Vector2(280, 400), Color.White);
            sb.DrawString(font, s2, new Vector2(280, 425), Color.White);
            sb.DrawString(font, "Press the A Button to Play", new Vector2(120, 525), Color.Chartreuse);
            sb.DrawString(font, "Press the B Button to Return to Menu", new Vector2(120, 575), Color.Chartreuse);

        }
    }
}
