/*
 * Shows the instruction text, read line by line from Content/instr.txt, under a heading, and sets
 * done when the B button alone is pressed. The file is read once, in LoadContent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
namespace MyLanderObj
{
    class InstructionScreen
    {
        public bool done, bDemo;
        private Texture2D optionScreen;
        SpriteFont font;
        SpriteFont font16;
        int iNumLines;
        string[] lines = new string[100];

        public void LoadContent(ContentManager theContentManager)
        {
            font = theContentManager.Load<SpriteFont>("myFont");
            font16 = theContentManager.Load<SpriteFont>("myFont16");
            optionScreen = theContentManager.Load<Texture2D>("LanderMenuScreen");
            done = false;
            bDemo = false;
            iNumLines = 0;
            ReadInstrFile();
        }
        public void Update(int button)
        {
            // Exact equality: B pressed together with any other input does not leave the screen.
            if (button == (int)Input.inputcodes.INP_BUTTON_B)
                done = true;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.GraphicsDevice.Clear(Color.Black);
           
            sb.DrawString(font16, "Instructions", new Vector2(120, 120), Color.White);

            // Lines sit 20 pixels apart starting at y=160, so line index 5 is drawn at y=260.
            for (int i = 0; i < iNumLines; i++)
                sb.DrawString(font16, lines[i], new Vector2(130, 160 + i * 20), Color.White);

            sb.DrawString(font16, "Press the B Button to return to the Menu", new Vector2(120, 600), Color.Chartreuse);

        }

        private void ReadInstrFile()
        {
            // Each line of the file fills the next slot of lines; iNumLines, reset to 0 in
            // LoadContent, ends as the count that Draw uses.
            using (StreamReader streamReader = new StreamReader("Content/instr.txt"))
            {
                while (!streamReader.EndOfStream)
                {
                    lines[iNumLines] = streamReader.ReadLine();
                    iNumLines++;
                }
                streamReader.Close();
            }    
        }
    }
}
