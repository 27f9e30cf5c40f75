/*
 * Shows the splash image and waits for any of controllers 1 to 4 to press Start, recording which
 * one in iCtlUsed and setting done.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyLanderObj
{
    class SplashScreen
    {
        private Texture2D splashTexture;
        SpriteFont font;
        const int MAX_CTLS = 4;

        public bool done;
        Input inp;
        public int iCtlUsed;
        public void LoadContent(ContentManager theContentManager)
        {
            splashTexture = theContentManager.Load<Texture2D>("LanderSplashScreen");
            font = theContentManager.Load<SpriteFont>("LucidaSans20");
            done = false;
            inp = new Input();
        }
        public void Update()
        {
            for (int i = 1; i <= MAX_CTLS; i++)
            {
                // One Input object is reused by pointing ctlNum at each controller before reading
                // it. The loop does not stop on a match, so if several controllers press Start in
                // the same Update the highest-numbered one is kept, and Start must be pressed
                // alone.
                inp.ctlNum = i;
                inp.GetInput();
                if (inp.inpButton == (int)Input.inputcodes.INP_START)
                {
                    iCtlUsed = i;
                    done = true;
                }
            }
        }
        public void Draw(SpriteBatch sb)
        {
            sb.GraphicsDevice.Clear(Color.Black);
            sb.Draw(splashTexture, Vector2.Zero, Color.White);

            sb.DrawString(font, "Press the Start Button when ready", new Vector2(300, 625), Color.White);
        }
    }
}
