/*
 * Shows a credits screen. LoadContent loads the fonts and textures and reads Content/credits.txt
 * into lines. Draw renders those lines in a left column, beside fixed text and the box art on the
 * right. Update sets done when the button value is B. LoadContent must run before Draw, because
 * Draw uses the loaded fonts and iNumLines. The caller polls done to leave the screen, and only
 * LoadContent clears it again.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.IO;

namespace MyLanderObj
{
    class CreditsScreen
    {
        Texture2D optionScreen;
        public bool done;
        public bool bDemo;
        Texture2D boxArt;
        SpriteFont font;
        SpriteFont font12;
        SpriteFont fontItalic12;
        /// <summary>
        /// Sized for up to 100 credit lines; iNumLines counts how many of them are filled.
        /// </summary>
        string[] lines = new string[100];
        int iNumLines;
        public void LoadContent(ContentManager theContentManager)
        {
            font = theContentManager.Load<SpriteFont>("myFont16");
            font12 = theContentManager.Load<SpriteFont>("Arial16");
            fontItalic12 = theContentManager.Load<SpriteFont>("Arial16Italic");
            optionScreen = theContentManager.Load<Texture2D>("LanderMenuScreen");
            boxArt = theContentManager.Load<Texture2D>("quarantine-box-art");
            done = false;
            bDemo = false;
            // Reset before reading, because ReadCreditsFile writes each new line at index
            // iNumLines.
            iNumLines = 0;
            ReadCreditsFile();
        }
        public void Update(int button)
        {
            // Only an exact match counts: B together with other bits will not close the screen.
            if (button == Input.XINPUT_GAMEPAD_B)
            {
                done = true;
            }
        }
        public void Draw(SpriteBatch sb)
        {
            sb.GraphicsDevice.Clear(Color.Black);
            sb.DrawString(font, "Credits:", new Vector2(120, 120), Color.White);
            sb.DrawString(font, "Also available:", new Vector2(120+745, 120), Color.Red);
            // Each line sits 25 pixels below the one before, starting at y=160, so line five (i=4)
            // is drawn at y=260.
            for (int i = 0; i < iNumLines; i++)
            {
                sb.DrawString(font, lines[i], new Vector2(130, 160 + i * 25), Color.White);
            }
            sb.DrawString(font, "Check us out at:", new Vector2(120, 330 + 120), Color.Salmon);
            sb.DrawString(font, "    www.studio-site.example", new Vector2(130, 370 + 120), Color.Salmon);
            sb.DrawString(font, "    facebook.com/studiopage", new Vector2(130, 395 + 120), Color.Salmon);
            sb.DrawString(font, "Press the B Button to return to the Menu", new Vector2(120, 600), Color.Chartreuse);
            sb.Draw(boxArt, new Rectangle(900, 170, 176, 210), Color.White);
            sb.DrawString(fontItalic12, "\"If you loved Jezzball, you'll",new Vector2(120 + 745, 425), Color.White);
            sb.DrawString(fontItalic12, "love Quarantine...", new Vector2(120 + 745, 450), Color.White);
            sb.DrawString(fontItalic12, "I particularly liked Quarantine", new Vector2(120 + 745, 475), Color.White);
            sb.DrawString(fontItalic12, "for one-upping Jezzball.\"", new Vector2(120 + 745, 500), Color.White);
            sb.DrawString(font12, "from xnplay.co.uk", new Vector2(120 + 745, 525), Color.Red);
        }
        /// <summary>
        /// Reads the file from a path relative to the working directory, one line at a time, until
        /// the end of the stream. Each line goes at the next index and adds one to iNumLines.
        /// </summary>
        void ReadCreditsFile()
        {
            StreamReader sr = new StreamReader(@"Content/credits.txt");
            while (!sr.EndOfStream)
            {
                lines[iNumLines] = sr.ReadLine();
                iNumLines += 1;
            }
            sr.Close();
        }
    }
}
