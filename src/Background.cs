/*
 * Draws a scrolling backdrop of five panel sprites over a full-screen star texture, and loads a
 * terrain height table from a comma-separated text file. LoadContent creates the panels and lays
 * them out edge to edge, so it has to run before Update, Draw or Reset. Each Update first wraps
 * panels that have left the view to the other end of the strip. It then shifts all five by the
 * scroll amount and sets their vertical position from the player's Y.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MyLanderObj
{
    class Background
    {
        /// <summary>
        /// Filled by ReadTextureFile with 20 values per text line in file order, so the array has
        /// room for 9600 lines.
        /// </summary>
        public short[] terrainContourOne = new short[192000];

        public GraphicsDevice myDevice;

        private Texture2D groundTexture, starsTexture;
       
        
        Random randomizer = new Random();

        /// <summary>
        /// Not set in this class; Draw stretches the star texture to these dimensions, so the
        /// caller must assign them before the first Draw.
        /// </summary>
        public int screenWidth;
        public int screenHeight;

        /// <summary>
        /// Left edge of the first panel, truncated to int at the end of each Update and set back to
        /// 0 by Reset.
        /// </summary>
        public int offset;

        /// <summary>
        /// Copied into each panel's iBkgYOffset, which Sprite.Draw uses as the drawing origin, so a
        /// panel's texture top lands 1200 pixels above its Position.Y; a Position.Y of 1200 puts
        /// the texture top at screen y 0.
        /// </summary>
        public int YOffset;

        /// <summary>
        /// The five panels form a ring One, Two, Three, Four, Five; Update places each one relative
        /// to its neighbour in that ring.
        /// </summary>
        Sprite mBackgroundOne;
        Sprite mBackgroundTwo;
        Sprite mBackgroundThree;
        Sprite mBackgroundFour;
        Sprite mBackgroundFive;

        SpriteFont font;

        


        public void LoadContent(ContentManager theContentManager)
        {
            YOffset = 1200;

            // Scale and iBkgYOffset are set before Sprite.LoadContent because that call computes
            // Size from Scale, and Size drives all of the layout below.
            mBackgroundOne = new Sprite();
            mBackgroundOne.Scale = 1f;
            mBackgroundOne.iBkgYOffset = YOffset;

            mBackgroundTwo = new Sprite();
            mBackgroundTwo.Scale = 1f;
            mBackgroundTwo.iBkgYOffset = YOffset;

            mBackgroundThree = new Sprite();
            mBackgroundThree.Scale = 1f;
            mBackgroundThree.iBkgYOffset = YOffset;

            mBackgroundFour = new Sprite();
            mBackgroundFour.Scale = 1f;
            mBackgroundFour.iBkgYOffset = YOffset;

            mBackgroundFive = new Sprite();
            mBackgroundFive.Scale = 1f;
            mBackgroundFive.iBkgYOffset = YOffset;

            

            mBackgroundOne.LoadContent(theContentManager, "Background_01");
            mBackgroundTwo.LoadContent(theContentManager, "Background_02");
            mBackgroundThree.LoadContent(theContentManager, "Background_03");
            mBackgroundFour.LoadContent(theContentManager, "Background_04");
            mBackgroundFive.LoadContent(theContentManager, "Background_05");

            mBackgroundOne.Position = new Vector2(0f, 0f);
            // Each panel starts where the previous one ends; with 1280-pixel-wide textures the
            // left edges would be 0, 1280, 2560, 3840 and 5120.
            mBackgroundTwo.Position = new Vector2(mBackgroundOne.Position.X + mBackgroundOne.Size.Width, 0f);
            mBackgroundThree.Position = new Vector2(mBackgroundTwo.Position.X + mBackgroundTwo.Size.Width, 0f);
            mBackgroundFour.Position = new Vector2(mBackgroundThree.Position.X + mBackgroundThree.Size.Width, 0f);
            mBackgroundFive.Position = new Vector2(mBackgroundFour.Position.X + mBackgroundFour.Size.Width, 0f);



            offset = 0;

            groundTexture = theContentManager.Load<Texture2D>("ground");

            starsTexture = theContentManager.Load<Texture2D>("Stars");

            // load the mySpriteFont
            font = theContentManager.Load<SpriteFont>("myFont");

            // Expects Content/lunartex.txt relative to the working directory.
            ReadTextureFile();
        }

        public void Draw(SpriteBatch sb, GameTime gameTime)
        {
            

            // Used as the destination, so the whole star texture is stretched over screenWidth by
            // screenHeight from the top-left corner.
            Rectangle rectsrc = new Rectangle(0, 0, screenWidth, screenHeight);

            sb.GraphicsDevice.Clear(Color.Black);
            sb.Draw(starsTexture, rectsrc, Color.White);


            mBackgroundOne.Draw(sb);
            mBackgroundTwo.Draw(sb);
            mBackgroundThree.Draw(sb);
            mBackgroundFour.Draw(sb);
            mBackgroundFive.Draw(sb);
        }

        public void Update(GameTime gameTime, int iScroll, Lander.PlayerData pd)
        {
            // Update the background sprite

            if (iScroll < 0)
            {
                // Scrolling left: a panel whose right edge has passed x 0 is moved to just right
                // of its ring predecessor. With a width of 1280, panel One at -1285 goes to Five.X
                // + 1280. The checks run One to Five, so a panel moved earlier is already in place
                // when the next check uses it.
                if (mBackgroundOne.Position.X < -mBackgroundOne.Size.Width)
                    mBackgroundOne.Position.X = mBackgroundFive.Position.X + mBackgroundFive.Size.Width;
                if (mBackgroundTwo.Position.X < -mBackgroundTwo.Size.Width)
                    mBackgroundTwo.Position.X = mBackgroundOne.Position.X + mBackgroundOne.Size.Width;
                if (mBackgroundThree.Position.X < -mBackgroundThree.Size.Width)
                    mBackgroundThree.Position.X = mBackgroundTwo.Position.X + mBackgroundTwo.Size.Width;
                if (mBackgroundFour.Position.X < -mBackgroundFour.Size.Width)
                    mBackgroundFour.Position.X = mBackgroundThree.Position.X + mBackgroundThree.Size.Width;
                if (mBackgroundFive.Position.X < -mBackgroundFive.Size.Width)
                    mBackgroundFive.Position.X = mBackgroundFour.Position.X + mBackgroundFour.Size.Width; 
            }
            else if (iScroll > 0)
            {
                // Scrolling right: while One's left edge is right of 0, Five is placed directly
                // left of it, and each panel right of 0 then pulls its ring predecessor to its
                // left, in the order Five, Four, Three, Two, One.
                if (mBackgroundOne.Position.X > 0f)
                    mBackgroundFive.Position.X = mBackgroundOne.Position.X - mBackgroundFive.Size.Width;

                if (mBackgroundFive.Position.X > 0f)
                    mBackgroundFour.Position.X = mBackgroundFive.Position.X - mBackgroundFour.Size.Width;

                if (mBackgroundFour.Position.X > 0f)
                    mBackgroundThree.Position.X = mBackgroundFour.Position.X - mBackgroundThree.Size.Width;

                if (mBackgroundThree.Position.X > 0f)
                    mBackgroundTwo.Position.X = mBackgroundThree.Position.X - mBackgroundTwo.Size.Width;

                if (mBackgroundTwo.Position.X > 0f)
                    mBackgroundOne.Position.X = mBackgroundTwo.Position.X - mBackgroundOne.Size.Width;

            }

            // The panels follow the player vertically below pd.Y 150, shifting down by 150 - pd.Y.
            // For example, pd.Y 100 gives 50. Below -1050 they are pinned at 1200.
            if (pd.Y < 150)
            {
                mBackgroundOne.Position.Y = -(pd.Y - 150);
                mBackgroundTwo.Position.Y = -(pd.Y - 150);
                mBackgroundThree.Position.Y = -(pd.Y - 150);
                mBackgroundFour.Position.Y = -(pd.Y - 150);
                mBackgroundFive.Position.Y = -(pd.Y - 150);

                // At pd.Y -1050 both rules give 1200, so the pin stops the panels from moving
                // lower without a jump.
                if (pd.Y < -1050)
                {
                    mBackgroundOne.Position.Y = 1200;
                    mBackgroundTwo.Position.Y = 1200;
                    mBackgroundThree.Position.Y = 1200;
                    mBackgroundFour.Position.Y = 1200;
                    mBackgroundFive.Position.Y = 1200;
                }
            }
            else
            {
                // Above the threshold the panels sit at Y 0, which with the 1200 origin leaves
                // their texture tops 1200 pixels above the screen.
                mBackgroundOne.Position.Y = 0;
                mBackgroundTwo.Position.Y = 0;
                mBackgroundThree.Position.Y = 0;
                mBackgroundFour.Position.Y = 0;
                mBackgroundFive.Position.Y = 0;
            }

            // The shift is applied after wrapping, so the wrap tests above see positions from the
            // previous frame.
            mBackgroundOne.Position.X += iScroll;
            mBackgroundTwo.Position.X += iScroll;
            mBackgroundThree.Position.X += iScroll;
            mBackgroundFour.Position.X += iScroll;
            mBackgroundFive.Position.X += iScroll;

            offset = (int)mBackgroundOne.Position.X;
        }

        /// <summary>
        /// Restores the layout that LoadContent builds, with all panels back at Y 0; the terrain
        /// table is not read again.
        /// </summary>
        public void Reset()
        {
            offset = 0;
            YOffset = 1200;

            mBackgroundOne.Position = new Vector2(0f, 0f);
            mBackgroundTwo.Position = new Vector2(mBackgroundOne.Position.X + mBackgroundOne.Size.Width, 0f);
            mBackgroundThree.Position = new Vector2(mBackgroundTwo.Position.X + mBackgroundTwo.Size.Width, 0f);
            mBackgroundFour.Position = new Vector2(mBackgroundThree.Position.X + mBackgroundThree.Size.Width, 0f);
            mBackgroundFive.Position = new Vector2(mBackgroundFour.Position.X + mBackgroundFour.Size.Width, 0f);
        }

        /// <summary>
        /// Each line is split on commas and its first 20 fields are parsed as Int16 into
        /// consecutive slots, so the second line fills indexes 20 to 39. Extra fields are ignored;
        /// a line with fewer than 20 fields, a non-numeric field or a value outside -32768 to 32767
        /// throws, and LoadContent does not catch it.
        /// </summary>
        private void ReadTextureFile()
        {
            int i = 0;
            using StreamReader sr = new StreamReader("Content/lunartex.txt");
            
            while (!sr.EndOfStream)
            {
                string sSrcLine = sr.ReadLine();

                string[] strElements = sSrcLine.Split(',');

                for (int j = 0; j < 20; j++)
                {
                    terrainContourOne[i] = Convert.ToInt16(strElements[j]);
                    i++;
                }

            }

            sr.Close();
        }
    }
}
