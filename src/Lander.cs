using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace MyLanderObj
{
    /// <summary>
    /// Owns the player's craft: input, thrust and gravity physics, terrain collision, landing and
    /// scoring, the crash explosion with its crater, and the on-screen readouts. LoadContent must
    /// run before Initialize, and myBKG must be assigned before Initialize or Update is called.
    /// </summary>
    class Lander
    {
        /// <summary>
        /// One explosion particle. Its position is recomputed from OrginalPosition, Direction and
        /// Accelaration according to its age, not integrated frame by frame.
        /// </summary>
        public struct ParticleData
        {
            public float BirthTime;
            public float MaxAge;
            public Vector2 OrginalPosition;
            public Vector2 Accelaration;
            public Vector2 Direction;
            public Vector2 Position;
            public float Scaling;
            public Color ModColor;
        }

        /// <summary>
        /// The lander state. sX and sY are speeds per frame, X and Y are screen coordinates of the
        /// lander centre, and Rotation is in radians within 0 to 2π.
        /// </summary>
        public struct PlayerData
        {
            public float sX;
            public float sY;
            public float X;
            public float Y;
            public bool IsAlive;
            public bool bRotate;    //Using rotation physics
            public float Rotation;
            public float RotationMomentum;  //This is used for general swing.
            public float Fuel;
            public bool thrustOn;
            public bool bLanded;    //Used to see if we have landed on the ground. 
            public float ThrustSpeed;
        }

        private const float thrustScaling = 0.375f; //How big the flame should be. 

        /// <summary>
        /// Every per-frame increment uses this fixed step rather than GameTime, so the physics
        /// assumes a steady 60 Hz update.
        /// </summary>
        private const float rotTime = 0.016f; //One frame at 60 fps
        /// <summary>
        /// Each side-jet frame changes RotationMomentum by π / 48000, about 0.0000654 rad per
        /// frame.
        /// </summary>
        private const float rotationCoeff = 48000f; 
        private const float RotationBurnedFuel = 0.5f;

        float Gravity = 9.8f;
        List<ParticleData> particleList = new List<ParticleData>();

        /// <summary>
        /// Landing limits in per-frame speed units. The display multiplies by 10, so these show as
        /// 2.5 horizontal and 1.2 vertical.
        /// </summary>
        private const float fMaxLandSpeedX = 0.25f;
        private const float fMaxLandSpeedY = 0.12f;

        public PlayerData pd;
        private float oldX, oldY;
        private float oldSX, oldSY;

        public GraphicsDevice myDevice;
        private Texture2D landerTexture;
        private Texture2D explosionTexture;
        private Texture2D[] thrustTexture;
        private Texture2D[] leftSideThrustTexture;
        private Texture2D[] rightSideThrustTexture;
        private Texture2D outline;   //The Fuel Bar Outline
        private Texture2D fuelLevel;
        private Texture2D redFuelLevel;

        //These are parameters to make the landers size based on the screen width
        public int screenWidth;
        public int screenHeight;
        float landerScaling;
        public float landerScaleFactor;

        //This is our startimer;
        public float elapsedTime;

        //Our variables for the burners. 
        float thrustTime;
        int iFlameTime;
        int iSideFlameTime;
        public bool bRightThrust;
        public bool bLeftThrust;

        //These will move our lander across the planet. 
        private float speedX;
        private float speedY;

        //This is our reference to the World that this lander will be used in.
        public Background myBKG;

        //This is a mediator that will set the background position
        public int iBkgScroll;  //Stuff this with 0 if nothing else needs to be set. 

        //For showing the text that is displayed.
        SpriteFont font;
        int bkgIndex; //Position of the lander in the terrain
        Color[,] explosionColorArray;

        //This is for showing our fuel bar
        Rectangle fuelBar;
        Rectangle momentumBar;

        //Flashing velocity numbers. 
        int iFlashSpeedText;

        //Landing velocity stuff
        bool bNearGround;
        float fLandingSpeed;

        //Our sounds
        SoundEffect sndExplosion;
        SoundEffectInstance seiExplosion;
        SoundEffect sndRocket;
        SoundEffectInstance seiRocket;
        SoundEffect sndSide;
        SoundEffectInstance seiSide;
        SoundEffect sndLanded;
        SoundEffectInstance seiLanded;
        bool bLandSoundPlayed;
        bool bExplosionSoundPlayed;

        //Accumulates the background scroll at the screen edges
        float fScroll;

        //The players score
        public int Score;
        float fLandingAlt;   //We keep track of this to see if the lander has left the ground.
        bool[] bLandSpotsUsed;   //This tells if you have landed on one of the landing pads before
        int iLastLandSpot;  //This makes sure you hit a different landing spot
        bool bNoScore;
        bool bNotOnLandingPad;
        int landX; //for keeping track of how far we have gone since the last landing spot.
        bool bDemoLocked;

        //Landing Spots
        int[] landingPads = {272, 1035, 1704, 2170, 2717, 382, 1138, 1825, 2293, 2836, 1400, 1400, 1650, 1500, 1750 };

        /// <summary>
        /// Update only runs physics while this is 0. Update itself only moves it from 0 to 1, once
        /// the explosion particles have all expired after a crash.
        /// </summary>
        public int iGameOverScreen;    //0=Running Game,  1= Show Agian Screen,  2=Agian!, 3=No, 4= Quit
        bool bExit;
        
        public void LoadContent(ContentManager theContentManager)
        {
            landerTexture = theContentManager.Load<Texture2D>("lander");
            thrustTexture = new Texture2D[5];
            thrustTexture[0] = theContentManager.Load<Texture2D>("Flame_01");
            thrustTexture[1] = theContentManager.Load<Texture2D>("Flame_02");
            thrustTexture[2] = theContentManager.Load<Texture2D>("Flame_03");
            thrustTexture[3] = theContentManager.Load<Texture2D>("Flame_04");
            thrustTexture[4] = theContentManager.Load<Texture2D>("Flame_05");

            leftSideThrustTexture = new Texture2D[6];
            leftSideThrustTexture[0] = theContentManager.Load<Texture2D>("thruster-animation-01-04");
            leftSideThrustTexture[1] = theContentManager.Load<Texture2D>("thruster-animation-01-05");
            leftSideThrustTexture[2] = theContentManager.Load<Texture2D>("thruster-animation-01-06");
            leftSideThrustTexture[3] = theContentManager.Load<Texture2D>("thruster-animation-01-07");
            leftSideThrustTexture[4] = theContentManager.Load<Texture2D>("thruster-animation-01-08");
            leftSideThrustTexture[5] = theContentManager.Load<Texture2D>("thruster-animation-01-09");

            rightSideThrustTexture = new Texture2D[6];
            rightSideThrustTexture[0] = theContentManager.Load<Texture2D>("thruster-animation-01-04-right");
            rightSideThrustTexture[1] = theContentManager.Load<Texture2D>("thruster-animation-01-05-right");
            rightSideThrustTexture[2] = theContentManager.Load<Texture2D>("thruster-animation-01-06-right");
            rightSideThrustTexture[3] = theContentManager.Load<Texture2D>("thruster-animation-01-07-right");
            rightSideThrustTexture[4] = theContentManager.Load<Texture2D>("thruster-animation-01-08-right");
            rightSideThrustTexture[5] = theContentManager.Load<Texture2D>("thruster-animation-01-09-right");

            explosionTexture = theContentManager.Load<Texture2D>("explosion");
            explosionColorArray = TextureTo2DArray(explosionTexture);

            font = theContentManager.Load<SpriteFont>("myFont16"); 

            fuelLevel = theContentManager.Load<Texture2D>(@"FuelLevel");
            redFuelLevel = theContentManager.Load<Texture2D>(@"RedFuelLevel");
            outline = theContentManager.Load<Texture2D>(@"Outline");

            //Load our sounds.
            sndExplosion = theContentManager.Load<SoundEffect>("explwav");
            seiExplosion = sndExplosion.CreateInstance();

            sndRocket = theContentManager.Load<SoundEffect>("rocket1");
            seiRocket = sndRocket.CreateInstance();

            sndSide = theContentManager.Load<SoundEffect>("shortRocket");
            seiSide = sndSide.CreateInstance();

            sndLanded = theContentManager.Load<SoundEffect>("landed");
            seiLanded = sndLanded.CreateInstance();

            pd = new PlayerData();
        }

        /// <summary>
        /// The caller must have an open SpriteBatch when calling this. The method ends and restarts
        /// the batch to switch blend modes, and leaves it open in additive mode for the caller to
        /// end.
        /// </summary>
        public void Draw(SpriteBatch sb, GameTime gameTime, float fUp)
        {
            Vector2 pos = new Vector2(0, 0);

            pos.X = pd.X;
            pos.Y = pd.Y;

            // The lander is never drawn above y = 150. Higher positions are represented by the
            // background scroll and the altitude readout instead.
            if (pos.Y < 150f)
                pos.Y = 150f;

            //Set the thrust flame.
            if (iFlameTime >= 0)
                DrawFlame(sb, fUp);
            if (iSideFlameTime >= 0)
                DrawSmoke(sb, bLeftThrust, bRightThrust);

            //Draw our lander.
            if (pd.IsAlive)
                sb.Draw(landerTexture, pos, null, Color.Silver, pd.Rotation,
                new Vector2(landerTexture.Width / 2, landerTexture.Height / 2), landerScaling,
                SpriteEffects.None, 1f);

            // Restarting the batch switches to additive blending, so the explosion sprites glow
            // over the scene.
            sb.End();
            sb.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);

            //Add the explosion if there were any.
            for (int i = 0; i < particleList.Count; i++)
            {
                ParticleData currParticle = particleList[i];
                // The particle index is used as the rotation, so each sprite in the same explosion
                // is turned differently. The origin 256,256 assumes a 512×512 explosion texture.
                sb.Draw(explosionTexture, currParticle.Position, null,
                        currParticle.ModColor, i,
                        new Vector2(256, 256), currParticle.Scaling,
                        SpriteEffects.None, 1f);
            }

            //Draw some strings to tell about the Lander.
            sb.DrawString(font, "Speed", new Vector2(100f, 70f), Color.Chartreuse);

            if (bNearGround)
            {
                //If the lander is moving too fast to land. 
                if (Math.Abs(pd.sX) > fMaxLandSpeedX || pd.sY > fMaxLandSpeedY)
                {
                    // Flashing cycle of 11 frames: the red speeds are shown while the counter is 0
                    // to 4 and hidden while it is 5 to 10.
                    if (iFlashSpeedText < 5)
                    {
                        sb.DrawString(font, "H = " + (pd.sX * 10).ToString("N1"), new Vector2(210f, 70f), Color.Red);
                        sb.DrawString(font, "V = " + (Math.Abs(pd.sY * 10)).ToString("N1"), new Vector2(370f, 70f), Color.Red);
                    }

                    if (iFlashSpeedText < 10)
                        iFlashSpeedText++;

                    else
                        iFlashSpeedText = 0;
                }
                else
                {
                    sb.DrawString(font, "H = " + (pd.sX * 10).ToString("N1"), new Vector2(210f, 70f), Color.Chartreuse);
                    sb.DrawString(font, "V = " + (Math.Abs(pd.sY * 10)).ToString("N1"), new Vector2(370f, 70f), Color.Chartreuse);
                }
            }
            else
            {
                if (!pd.bRotate)
                    sb.DrawString(font, "H = " + (pd.sX * 10).ToString("N1"), new Vector2(210f, 70f), Color.Chartreuse);
                else
                    sb.DrawString(font, "Rot = " + pd.Rotation.ToString("N1"), new Vector2(210f, 70f), Color.Chartreuse);

                sb.DrawString(font, "V = " + (Math.Abs(pd.sY * 10)).ToString("N1"), new Vector2(370f, 70f), Color.Chartreuse);
            }

            // Altitude in feet comes from screen Y and the background's vertical offset. At Y =
            // 620 with YOffset = 1100 it reads 0.
            sb.DrawString(font, "Alt = " + ((620 - (int)pd.Y) + (myBKG.YOffset - 1100)) + " ft", new Vector2(550f, 70f), Color.Chartreuse);

            //If the lander is complete, show the speed. 
            if (pd.bLanded || !pd.IsAlive)
            {
                sb.DrawString(font, "Landing Speed = " + (fLandingSpeed * 10).ToString("N1") + " fps", new Vector2(100f, 90f), Color.Chartreuse);
            }

            // Fuel runs from 0 to 1000, so the bar is at most 100 pixels wide; 1000 fuel shows as
            // 100.0%.
            fuelBar = new Rectangle(980, 69, (int)pd.Fuel / 10, 19);
            sb.Draw(outline, new Vector2(979f, 68f), Color.Chartreuse);

            sb.End();
            // The fuel bar is drawn with blending off, so its texture replaces what is underneath.
            sb.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            // The bar turns red at 250 or less, which is 25% fuel.
            if (pd.Fuel > 250)
                sb.Draw(fuelLevel, fuelBar, Color.Chartreuse);
            else
                sb.Draw(redFuelLevel, fuelBar, Color.Coral);

            sb.End();
            sb.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);

            sb.DrawString(font, "Fuel", new Vector2(880f, 68f), Color.Chartreuse);
            sb.DrawString(font, (pd.Fuel / 10).ToString("N1") + "%", new Vector2(1085f, 68f), Color.Chartreuse);

            sb.DrawString(font, "Score", new Vector2(863f, 112f), Color.Chartreuse);

            
            // Builds the score string with zero padding inside each group. For example, 1005007
            // gives "1", then "00" for the 5007 remainder, then "5", then "00" before 7, producing
            // "1005007".
            int localscore = Score;
            string score = "";
            int millions;
            // The test is strictly greater, so a score of exactly 1000000 skips this branch.
            if (localscore > 1000000)
            {   millions = localscore / 1000000;
                score = millions.ToString();
                localscore = localscore - (1000000 * millions);
                if (localscore < 100000 && localscore > 9999)
                {   score += "0";
                }
                else if (localscore < 10000)
                {   score += "00";
                }
            }     
            int thousands;
            if (localscore / 1000 > 0 || score.Length > 0)
            {   thousands = localscore / 1000;
                score += thousands.ToString();
                localscore = localscore - (1000 * thousands);
                // Pads the last group to three digits: 7 becomes "007" and 42 becomes "042".
                if (localscore < 100 && localscore > 9)
                {   score += "0";
                }
                else if (localscore < 10)
                {   score += "00";
                }
            }
            score += localscore.ToString();
            sb.DrawString(font, score, new Vector2(980f, 110f), Color.Chartreuse);

            momentumBar = new Rectangle(980, 92, 100, 17);
            sb.Draw(outline, new Vector2(979f, 91f), Color.Chartreuse);

            sb.DrawString(font, "|", new Vector2(1030, 88), Color.Chartreuse);

            // The red marker is centred on x = 1029 and clamped to 978..1078, inside the 100-pixel
            // outline. With no rotation, sX = 0.3 puts it at 1059; with rotation, RotationMomentum
            // = 0.002 puts it at 1039.
            int momentum;
            if (pd.bRotate)
            {
                momentum = 1029 + (int)(pd.RotationMomentum * 5000);
            }
            else momentum = 1029 + (int)(pd.sX * 100); 
            if (momentum > 1078)
                momentum = 1078;
            if (momentum < 978)
                momentum = 978;
            sb.DrawString(font, "|", new Vector2(momentum, 88), Color.Red);           
            sb.DrawString(font, "H Mom", new Vector2(855f, 90f), Color.Chartreuse);
            if (bDemoLocked)
            {
                sb.DrawString(font, "Demo Mode", new Vector2(pd.X - 30, pd.Y), Color.Chartreuse);
            }
            if (!pd.IsAlive)
            {
                sb.DrawString(font, "No Survivors", new Vector2(500, 200), Color.Red);
            }
        }

        /// <summary>
        /// Resets one run. It needs landerTexture already loaded and myBKG already assigned.
        /// </summary>
        public void Initialize()
        {
            pd.IsAlive = true;
            pd.sX = 0f;
            pd.sY = 0f;
            pd.X = 250f;
            pd.Y = 150f;
            pd.bLanded = false;
            pd.Rotation = 0f;
            pd.ThrustSpeed = 2.5f;
            pd.RotationMomentum = 0f;
            pd.Fuel = 1000f;

            elapsedTime = 0f;

            // This makes the drawn lander landerScaleFactor pixels wide, whatever the texture
            // size.
            landerScaling = landerScaleFactor / landerTexture.Width;

            myBKG.Reset();
            iBkgScroll = 0;

            iFlashSpeedText = 0;
            fLandingSpeed = 0f;

            bLandSoundPlayed = false;
            bExplosionSoundPlayed = false;

            fScroll = 0f;   

            Score = 0;
            bNoScore = false;
            bNotOnLandingPad = false;

            fuelBar = new Rectangle(500, 20, (int)pd.Fuel / 10, 10);
            // Tracks pads 0 to 4. All five are cleared together once every pad has been scored, in
            // CheckCrash.
            bLandSpotsUsed = new bool[5];
            for (int i = 0; i < 5; i++)
            {
                bLandSpotsUsed[i] = false;
            }
            iLastLandSpot = -1;
            bExit = false;
            iGameOverScreen = 0;
            // Starts far from any terrain column, so the first off-pad landing is more than 100
            // columns away and earns the small bonus.
            landX = 5000;
        }

        /// <summary>
        /// Update for analog input. fSide and fUp use a 0.1 dead zone; fUp scales both main-engine
        /// fuel burn and thrust. Only cmd's Y bit is read here.
        /// </summary>
        public void Update(GameTime gameTime, int cmd, bool bAdv, GraphicsDevice device, float fSide, float fUp)
        {
            if (iGameOverScreen == 0)   //While playing the game.
            {
                pd.thrustOn = false;
                bLeftThrust = false;
                bRightThrust = false;
                pd.bRotate = bAdv;

                // Left and right are separate ifs, so if both ran in one frame the right jet would
                // win the thrust flags. Fuel burn for both side jets is scaled by fUp, not fSide.
                if (fSide < -0.1 && pd.Fuel > 0)
                {   bLeftThrust = true;
                    bRightThrust = false;
                    RotateLeft(rotTime);
                    pd.Fuel -= 0.20f * fUp;
                }
                if (fSide > 0.1 && pd.Fuel > 0)
                {   bRightThrust = true;
                    bLeftThrust = false;
                    RotateRight(rotTime);
                    pd.Fuel -= 0.20f * fUp;
                }
                if (fUp > 0.1 && pd.Fuel > 0)
                {   pd.thrustOn = true;
                }        
                     
                // The Y bit zeroes sideways speed and levels the lander at once.
                if ((cmd & Input.XINPUT_GAMEPAD_Y) != 0)     //rotation off switch
                {
                    pd.sX = 0;
                    pd.RotationMomentum = 0;
                    pd.Rotation = 0;
                }
            
                pd.bRotate = bAdv;

                //Rotate the lander
                if (pd.bRotate)
                {
                    // Momentum carries over between frames, so a rotation keeps spinning until it
                    // is countered by the opposite jet.
                    pd.Rotation += pd.RotationMomentum;
                    pd.Rotation = NormalizeAngle(pd.Rotation);
                }
                

                //Get the old values
                oldX = pd.X;
                oldY = pd.Y;
                oldSX = pd.sX;
                oldSY = pd.sY;

                if (pd.IsAlive)
                {
                    //This turns off the sound when we stop thrusting
                    if (bLeftThrust || bRightThrust)
                    {
                        // A paused instance is resumed rather than restarted, so the loop sound
                        // continues from where it stopped.
                        if (seiSide.State == SoundState.Stopped)
                        {
                            seiSide.Volume = 0.1f;
                            seiSide.Play();
                        }
                        else
                            seiSide.Resume();
                    }
                    else
                    {
                        if (seiSide.State == SoundState.Playing)
                        {
                            seiSide.Pause();
                        }
                        if (iSideFlameTime >= 0)
                        {
                            iSideFlameTime--;
                        }

                    }
                    //Make sure our left/right rotation burn flames
                    //are being lit up.
                    if (bLeftThrust)
                    {
                        // Counts down through frames 5..0 of the six side-thrust textures, then
                        // wraps back to 5.
                        iSideFlameTime--;
                        if (iSideFlameTime < 0)
                            iSideFlameTime = 5;
                    }
                    if (bRightThrust)
                    {
                        iSideFlameTime--;
                        if (iSideFlameTime < 0)
                            iSideFlameTime = 5;
                    }
                    //Our up thrust equal and opposite to gravity
                    if (pd.thrustOn)
                    {
                        if (pd.Fuel > 0)
                        {
                            //Play the sound.
                            if (seiRocket.State == SoundState.Stopped)
                            {
                                seiRocket.Volume = 0.95f;
                                seiRocket.Play();
                            }
                            else
                                seiRocket.Resume();

                            //Since we are using up fuel, reduce fuel with each rotation.
                            pd.Fuel -= 0.40f * fUp ;
                        }

                        //If we are fireing the jets rip us off the ground
                        if (pd.bLanded)
                        {
                            // While landed, the lander only counts as airborne once it has risen
                            // more than 2 units above the Y where it landed. Smaller lifts still
                            // leave it landed.
                            if (fLandingAlt - pd.Y > 2)
                            {
                                pd.bLanded = false;
                                fLandingSpeed = 0f;

                                bNoScore = false;
                                bNotOnLandingPad = false;
                                bLandSoundPlayed = false;
                             }
                        }

                        //Get the rotation - for the arrow we are pointing up
                        double rot = NormalizeAngle(pd.Rotation + (float)Math.PI / 2);

                        //Tilted thrust pushes us sideways. 
                        if (pd.bRotate)
                            pd.sX -= (float)(Math.Cos(rot) * 0.02 * pd.ThrustSpeed / 4);

                        // Thrust builds up the longer the engine is held: 0.00008 more per frame,
                        // reset to 0 when the engine stops.
                        thrustTime += rotTime / 200;
                        pd.sY -= (float)Math.Sin(rot) * thrustTime * pd.ThrustSpeed * fUp;

                        //Show rocket burn
                        iFlameTime--;
                        // Loops through frames 4..0 of the five main-flame textures.
                        if (iFlameTime < 0)
                            iFlameTime = 4;
                    } 
                    else
                    {
                        //Stop playing the sound.
                        if (seiRocket.State == SoundState.Playing)
                        {
                            seiRocket.Pause();
                        }
                        
                        //Reset our thrust acceleration
                        thrustTime = 0f;

                        //Let the flame animation run out.
                        if (iFlameTime >= 0)
                        {
                            iFlameTime--;
                        }
                    }

                    //The side jets move us when not rotating.
                    if (bRightThrust && !pd.bRotate)
                        pd.sX += 0.01f * fSide;

                    if (bLeftThrust && !pd.bRotate)
                        pd.sX += 0.01f * fSide;

                    //This is if we are not resting on the ground, or thrusting to take off.
                    if (!pd.bLanded || (pd.bLanded && pd.thrustOn))
                    {
                        if (pd.IsAlive)
                        {
                            //Advance our fall timer.
                            elapsedTime += rotTime;

                            //Gravity Calculation
                            pd.sY += Gravity * elapsedTime / 50000;
                            
                            /*
                             * e.g. at 1 second from start it will add
                             * 9.8 * 1 / 50000
                             * after 1 more second it will add
                             * 9.8 * 2 / 50000
                             * 
                             * Gravity is added not as just a constant
                             * accelaration, but factoring that the user 
                             * has had longer time to accerlate a downward
                             * drift off the ground.
                            */

                            //Keep our sY's bounded playable
                            if (pd.sY > 1.5f)
                                pd.sY = 1.5f;

                            if (pd.sY < -1.5f)
                                pd.sY = -1.5f;
                            
                            //Where did the lander go
                             pd.Y += pd.sY * elapsedTime;
                            
                            //Keep us out of space
                            if (pd.Y < -1050f)
                                pd.Y = -1050f;
                            
                            //In trial mode the lander is held above the planet.
                            bDemoLocked = false;
                            // bkgIndex is the terrain column from the previous CheckCrash. In
                            // trial mode, beyond column 1280 the lander is held at Y 375 and
                            // stopped.
                            if (bkgIndex > 1280 && Guide.IsTrialMode)
                                if (pd.Y > 375)
                                {
                                    pd.Y = 375f;
                                    pd.sY = 0f;
                                    pd.sX = 0f;
                                    bDemoLocked = true;
                                }

                            //Check for background scroll here
                            iBkgScroll = 0;

                            //Edge Condition #1: Move right until we reach the right edge.
                            if (pd.X < screenWidth - 1 - landerScaling * landerTexture.Width * 5 && pd.sX > 0)
                            {
                                pd.X += pd.sX; 

                                if (pd.X > screenWidth - landerScaling * landerTexture.Width * 5)
                                    pd.X = screenWidth - landerScaling * landerTexture.Width * 5;
                            }
                            //Edge Condition #2: At the left edge scroll the background instead.
                            else if (pd.X < landerScaling * landerTexture.Width * 5 && pd.sX < 0)
                            { 
                                // Only whole pixels are passed on in iBkgScroll. The fraction
                                // stays in fScroll until it exceeds one pixel, then fScroll is
                                // reset.
                                fScroll -= pd.sX;
                                iBkgScroll = (int)fScroll;
                                if (fScroll > 1)           
                                    fScroll = 0;
                            }
                            //Edge Condition #3: Move left until we reach the left edge.
                            if (pd.X > landerScaling * landerTexture.Width * 5 && pd.sX < 0)
                            {
                                pd.X += pd.sX; 
                                if (pd.X < 0)
                                    pd.X = landerScaling * landerTexture.Width * 5;
                            }
                            //Edge Condition #4: At the right edge scroll the background instead.
                            else if (pd.X > screenWidth - 1 - landerScaling * landerTexture.Width * 5 && pd.sX > 0)
                            {
                                fScroll -= pd.sX;
                                iBkgScroll = (int)fScroll;
                                if (fScroll < -1)           
                                    fScroll = 0;
                            }

                            //Once we start falling again, reset the fall timer.
                            if (oldSY < 0 && pd.sY >= 0)
                                elapsedTime = 3f;
                        } //Done checking for isAlive
                    }//Done checking for landed

                    //Split the speed vector into it's component parts.
                    speedX = (pd.X - oldX) / rotTime;
                    speedY = (pd.Y - oldY) / rotTime;

                    //Check for any crashes.
                    CheckCrash(gameTime, device);    
                }
                else
                {
                    //Make sure we don't burn fuel if
                    //the lander has crashed!
                    seiRocket.Stop();
                }

                //Update our explosion if we have one.
                if (particleList.Count > 0)
                {
                    // The explosion keeps animating after the lander dies. The game-over screen
                    // only follows once every particle has expired.
                    UpdateParticles(gameTime);
                }
                else if (bExit && particleList.Count == 0)
                    iGameOverScreen = 1;
                //Can not fuel below zero.
                if (pd.Fuel < 0) { pd.Fuel = 0; } 

            }//End player in game section 
            else
            {
                bExit = false;
            }
        }//end Update()

        //Update driven by command bits only
        public void UpdateOld(GameTime gameTime, int cmd, bool bAdv, GraphicsDevice device)
        {
            if (iGameOverScreen == 0)   //While playing the game.
            {
                pd.thrustOn = false;
                bLeftThrust = false;
                bRightThrust = false;
                pd.bRotate = bAdv;

                // The switch matches whole cmd values, so a cmd that combines one of these with a
                // flag bit falls to default. The flag checks below can still set thrust.
                switch (cmd)
                {
                    case Input.THRUST: //fire main rockets
                        if (pd.Fuel > 0)
                        {
                            pd.thrustOn = true;
                        }
                        break;
                    case Input.LEFT: //left control jet (aka CCW rotation)
                        if (pd.Fuel > 0)
                        {
                            bLeftThrust = true;
                            bRightThrust = false;
                            RotateLeft(rotTime); 
                        }
                        break;
                    case Input.RIGHT: //right control jet (aka CW rotation)
                        if (pd.Fuel > 0)
                        {
                            bRightThrust = true;
                            bLeftThrust = false;
                            RotateRight(rotTime); 
                        }
                        break;
                    case Input.STOP: //This clears rotation
                        pd.sX = 0;
                        pd.RotationMomentum = 0;
                        pd.Rotation = 0;
                        break;  
                    default:
                        pd.thrustOn = false;
                        bLeftThrust = false;
                        bRightThrust = false;
                        break;
                } //end switch

                if ((cmd & Input.XINPUT_GAMEPAD_A) != 0)     //accelerometer
                {
                    if (pd.Fuel > 0)
                    {
                        pd.thrustOn = true;
                    }
                }
                if ((cmd & Input.XINPUT_GAMEPAD_LEFT_SHOULDER) != 0)      //roller left
                {
                    if (pd.Fuel > 0)
                    {
                        bLeftThrust = true;
                        RotateLeft(rotTime);
                    }
                }
                if ((cmd & Input.XINPUT_GAMEPAD_RIGHT_SHOULDER) != 0)      //roller right
                {
                    if (pd.Fuel > 0)
                    {
                        bRightThrust = true;
                        RotateRight(rotTime);
                    }
                }
                if ((cmd & Input.XINPUT_GAMEPAD_Y) != 0)     //rotation off switch
                {
                    pd.sX = 0;
                    pd.RotationMomentum = 0;
                    pd.Rotation = 0;
                }
            
                pd.bRotate = bAdv;

                //Rotate the lander
                if (pd.bRotate)
                {
                    pd.Rotation += pd.RotationMomentum;
                    pd.Rotation = NormalizeAngle(pd.Rotation);
                }
                

                //Get the old values
                oldX = pd.X;
                oldY = pd.Y;
                oldSX = pd.sX;
                oldSY = pd.sY;

                if (pd.IsAlive)
                {
                    //This turns off the sound when we stop thrusting
                    if (bLeftThrust || bRightThrust)
                    {
                        if (seiSide.State == SoundState.Stopped)
                        {
                            seiSide.Volume = 0.1f;
                            seiSide.Play();
                        }
                        else
                            seiSide.Resume();
                    }
                    else
                    {
                        if (seiSide.State == SoundState.Playing)
                        {
                            seiSide.Pause();
                        }
                        if (iSideFlameTime >= 0)
                        {
                            iSideFlameTime--;
                        }

                    }
                    //Make sure our left/right rotation burn flames
                    //are being lit up.
                    if (bLeftThrust)
                    {
                        iSideFlameTime--;
                        if (iSideFlameTime < 0)
                            iSideFlameTime = 5;
                    }
                    if (bRightThrust)
                    {
                        iSideFlameTime--;
                        if (iSideFlameTime < 0)
                            iSideFlameTime = 5;
                    }
                    //Our up thrust equal and opposite to gravity
                    if (pd.thrustOn)
                    {
                        if (pd.Fuel > 0)
                        {
                            //Play the sound.
                            if (seiRocket.State == SoundState.Stopped)
                            {
                                seiRocket.Volume = 0.95f;
                                seiRocket.Play();
                            }
                            else
                                seiRocket.Resume();

                            //Since we are using up fuel, reduce fuel with each rotation.
                            pd.Fuel -= 0.40f;
                        }

                        //If we are fireing the jets rip us off the ground
                        if (pd.bLanded)
                        {
                            if (fLandingAlt - pd.Y > 2)
                            {
                                pd.bLanded = false;
                                fLandingSpeed = 0f;

                                bNoScore = false;
                                bNotOnLandingPad = false;
                                bLandSoundPlayed = false;
                             }
                        }

                        //Get the rotation - for the arrow we are pointing up
                        double rot = NormalizeAngle(pd.Rotation + (float)Math.PI / 2);

                        //Tilted thrust pushes us sideways. 
                        if (pd.bRotate)
                            pd.sX -= (float)(Math.Cos(rot) * 0.02 * pd.ThrustSpeed / 4);

                        thrustTime += rotTime / 200;
                        pd.sY -= (float)Math.Sin(rot) * thrustTime * pd.ThrustSpeed;

                        //Show rocket burn
                        iFlameTime--;
                        if (iFlameTime < 0)
                            iFlameTime = 4;
                    } 
                    else
                    {
                        //Stop playing the sound.
                        if (seiRocket.State == SoundState.Playing)
                        {
                            seiRocket.Pause();
                        }
                        
                        //Reset our thrust acceleration
                        thrustTime = 0f;

                        //Let the flame animation run out.
                        if (iFlameTime >= 0)
                        {
                            iFlameTime--;
                        }
                    }

                    //The side jets move us when not rotating.
                    if (bRightThrust && !pd.bRotate)
                        pd.sX += 0.005f;

                    // Fixed side push of 0.005 per frame in each direction.
                    if (bLeftThrust && !pd.bRotate)
                        pd.sX -= 0.005f;

                    //This is if we are not resting on the ground, or thrusting to take off.
                    if (!pd.bLanded || (pd.bLanded && pd.thrustOn))
                    {
                        if (pd.IsAlive)
                        {
                            //Advance our fall timer.
                            elapsedTime += rotTime;

                            //Gravity Calculation
                            pd.sY += Gravity * elapsedTime / 50000;

                            //Keep our sY's bounded playable
                            if (pd.sY > 1.5f)
                                pd.sY = 1.5f;

                            if (pd.sY < -1.5f)
                                pd.sY = -1.5f;
                            
                            //Where did the lander go
                             pd.Y += pd.sY * elapsedTime;
                            
                            //Keep us out of space
                            if (pd.Y < -1100f)
                                pd.Y = -1100f;
                            
                            //In trial mode the lander is held above the planet.
                            bDemoLocked = false;
                            if (bkgIndex > 1280 && Guide.IsTrialMode)
                                if (pd.Y > 375)
                                {
                                    pd.Y = 375f;
                                    pd.sY = 0f;
                                    pd.sX = 0f;
                                    bDemoLocked = true;
                                }

                            //Check for background scroll here
                            iBkgScroll = 0;

                            //Edge Condition #1: Move right until we reach the right edge.
                            if (pd.X < screenWidth - 1 - landerScaling * landerTexture.Width * 5 && pd.sX > 0)
                            {
                                pd.X += pd.sX; 

                                if (pd.X > screenWidth - landerScaling * landerTexture.Width * 5)
                                    pd.X = screenWidth - landerScaling * landerTexture.Width * 5;
                            }
                            //Edge Condition #2: At the left edge scroll the background instead.
                            else if (pd.X < landerScaling * landerTexture.Width * 5 && pd.sX < 0)
                            { 
                                fScroll -= pd.sX;
                                iBkgScroll = (int)fScroll;
                                if (fScroll > 1)           
                                    fScroll = 0;
                            }
                            //Edge Condition #3: Move left until we reach the left edge.
                            if (pd.X > landerScaling * landerTexture.Width * 5 && pd.sX < 0)
                            {
                                pd.X += pd.sX; 
                                if (pd.X < 0)
                                    pd.X = landerScaling * landerTexture.Width * 5;
                            }
                            //Edge Condition #4: At the right edge scroll the background instead.
                            else if (pd.X > screenWidth - 1 - landerScaling * landerTexture.Width * 5 && pd.sX > 0)
                            {
                                fScroll -= pd.sX;
                                iBkgScroll = (int)fScroll;
                                if (fScroll < -1)           
                                    fScroll = 0;
                            }

                            //Once we start falling again, reset the fall timer.
                            if (oldSY < 0 && pd.sY >= 0)
                                elapsedTime = 3f;
                        } //Done checking for isAlive
                    }//Done checking for landed

                    //Split the speed vector into it's component parts.
                    speedX = (pd.X - oldX) / rotTime;
                    speedY = (pd.Y - oldY) / rotTime;

                    //Check for any crashes.
                    CheckCrash(gameTime, device);    
                }
                else
                {
                    //Make sure we don't burn fuel if
                    //the lander has crashed!
                    seiRocket.Stop();
                }

                //Update our explosion if we have one.
                if (particleList.Count > 0)
                {
                    UpdateParticles(gameTime);
                }
                else if (bExit && particleList.Count == 0)
                    iGameOverScreen = 1;
                //Can not fuel below zero.
                if (pd.Fuel < 0) { pd.Fuel = 0; } 

            }//End player in game section 
            else
            {
                bExit = false;
            }
        }//end UpdateOld()
        
        //Make sure the angle we get
        //is a number between 0 and 2pi.
        public static float NormalizeAngle(float angle)
        {
            while (angle < 0)
            {
                angle += (float)(2 * Math.PI);
            }
            while (angle > (2 * Math.PI))
            {
                angle -= (float)(2 * Math.PI);
            }
            return angle;
        }

        //Check if we have hit a rock, a good landing pad, or a bad landing pad!
        private void CheckCrash(GameTime gameTime, GraphicsDevice device)
        {
            bool bCrash = false;
            bool bBadLanding = false;
            int yCenter = 0; //The height offset from the lander center where the terrain was hit

            //The size of the lander on screen.
            int iPlayerWidth = (int)(landerTexture.Width * landerScaling);
            int iPlayerHeight = (int)(landerTexture.Height * landerScaling);

            if (pd.IsAlive)
            {
                //We have multiple screens of backgrounds now, so figure out which one
                //we are on so we know what terrain to check.
                if (myBKG.offset < 0)
                {
                    // Converts the background scroll offset into the terrain column under the
                    // lander's X, wrapping at 3200.
                    bkgIndex = (int)(-myBKG.offset % 3200) + (int)pd.X;
                }
                else if (myBKG.offset == 0)
                {
                    bkgIndex = (int)pd.X;
                }
                else
                {
                    bkgIndex = (3200 - myBKG.offset + (int)pd.X) % 3200;
                }
                // 0 or positive Y is measured from terrain row 1430 in background coordinates.
                int byteIndex;
                
                //get the contour index of the player
                int playerIndex = bkgIndex;

                if (playerIndex < 0)
                    playerIndex = 3200 + playerIndex;

                if (playerIndex >= 3200)
                    playerIndex %= 3200;

                //Get the left part of the player first
                bkgIndex -= (iPlayerWidth / 4);

                //Make sure the terrain array index 
                //is still in bounds.
                if (bkgIndex < 0)
                    bkgIndex = 3200 + bkgIndex;

                if (bkgIndex >= 3200)
                    bkgIndex %= 3200;

                //Get our starting point
                int st = bkgIndex;  

                //If the lander is turned sideways (between 45 and 135 degrees
                //or between 225 and 315 degrees) check a wider and shorter area.
                double rot = pd.Rotation;
                // A lander turned on its side is checked over a wider, shorter area: half its
                // width across, and 3/16 of its height below the centre instead of 6/16.
                int iMaximum, iHat;

                if (((rot > 0.25f * Math.PI) && (rot < 0.75f * Math.PI)) || ((rot > (1.25 * Math.PI)) && (rot < (1.75f * Math.PI))) )
                {
                  iMaximum = iPlayerWidth / 2;
                  iHat = (iPlayerHeight*3)/16;
                }
                else
                {
                  iMaximum = iPlayerWidth / 4;
                  iHat = (iPlayerHeight * 6) / 16;
                }

                //Check the bottom of the player
                int iYPlayer;

                for (int i = -iMaximum; i <= iMaximum; i++)
                {
                    //Check from bottom of lander upwards
                    for (int j = iHat+2; j >= (iPlayerHeight / 8); j--) 
                    {
                        bkgIndex = playerIndex + i;

                        if (bkgIndex < 0)
                            bkgIndex = 3200 + bkgIndex;
                        if (bkgIndex >= 3200)
                            bkgIndex = 0;
                        //This gives the offset from the planet center in background
                        iYPlayer = (int)(pd.Y + j) + myBKG.YOffset - 1430;
                        if (iYPlayer > 0)
                        {
                            // Byte = column × 60 + row / 8, bit = row % 8. For example, column 10
                            // and row 83 give byte 610, bit 3.
                            byteIndex = bkgIndex * 60 + iYPlayer / 8;
                            if (byteIndex >= 192000)
                            {
                                byteIndex %= 192000;
                            }

                            if ((myBKG.terrainContourOne[byteIndex] & (1 << (iYPlayer % 8))) > 0)
                            {
                                bCrash = true;
                                yCenter = j;
                    
                                // This break only leaves the inner loop; the check below stops the
                                // column loop.
                                break; //we are done, we have crashed
                            }
								
                            if ((int)pd.Y + myBKG.YOffset + 112  > myBKG.terrainContourOne[bkgIndex * 60])
                            {
                                bNearGround = false;
                            }

                        }
                    }
                    if (bCrash)
                        break; //we are done, we have crashed

                }

                //Check the middle of the player
                bkgIndex = st + iPlayerWidth / 14;

                for (int i = -iPlayerWidth / 7; i <= iPlayerWidth / 7; i++)
                {
                    for (int j = -(iPlayerHeight * 3) / 8; j < iPlayerHeight / 8; j++)
                    {
                        bkgIndex = playerIndex + i; 

                        if (bkgIndex < 0 )
                            bkgIndex = 3200 + bkgIndex;
                        if (bkgIndex >= 3200)
                            bkgIndex = 0;

                        //This gives the offset from the planet center in background
                        iYPlayer = (int)(pd.Y + j) + myBKG.YOffset - 1430;
                        if (iYPlayer > 0)
                        {
                            byteIndex = bkgIndex * 60 + iYPlayer / 8;
                            if (byteIndex >= 192000)
                            {
                                byteIndex %= 192000;
                            }

                            if ((myBKG.terrainContourOne[byteIndex] & (1 << (iYPlayer % 8))) > 0)
                            {
                                bCrash = true;
                                yCenter = j;

                                break; //we are done, we have crashed
                            }
 							if((int)pd.Y + myBKG.YOffset + 112 > myBKG.terrainContourOne[bkgIndex*60])
                            {
                                bNearGround = false;
                            }

                        }
                    }

                    if (bCrash)
                        break; //we are done, we have crashed
                }

                // The lander touched terrain. This finds how level the ground is across the left
                // half of its width, then judges the landing.
                if (bCrash)
                {
                    //Get the terrain heights under the lander.
                    int[] yCoordOffplanet = new int[iPlayerWidth];
                    //Start at the left side of the player
                    bkgIndex = st;
                    float fLanderBottom = pd.Y + (iPlayerHeight * 6) / 16;

                    // Only iPlayerWidth / 2 columns are sampled, starting from the left quarter
                    // point. The array is sized for the full width.
                    for (int i = 0; i < iPlayerWidth / 2; i++)
                    {   
                        // -1 means no terrain has been found in this column yet. Columns above row
                        // 1430 keep -1 and so count as the lowest height.
                        yCoordOffplanet[i] = -1;

                        int yCoordOnPlanet = (int)fLanderBottom + myBKG.YOffset - 1430;
                        if (yCoordOnPlanet > 0)
                        {
                            byteIndex = bkgIndex * 60 + yCoordOnPlanet / 8;
                            if (byteIndex >= 192000)
                            {
                                byteIndex = byteIndex % 192000;
                            }

                            int startBit = yCoordOnPlanet % 8;
                            // Height within a two-byte (16-row) window: 0 to 7 in the first byte,
                            // 8 to 15 in the next, 16 if both are empty.
                            for (int t = startBit; t < 8; t++)
                            {
                                if ((myBKG.terrainContourOne[byteIndex] & (1 << t)) > 0)
                                {
                                    bCrash = true;
                                    yCoordOffplanet[i] = t;
                                    break;
                                }
                            }

                            if (yCoordOffplanet[i] == -1)
                            {
                                //Not found yet, check the next byte of the contour
                                startBit = (yCoordOnPlanet + 8) % 8;
                                for (int t = 0; t < 8; t++)
                                {
                                    if ((myBKG.terrainContourOne[byteIndex + 1] & (1 << t)) > 0)
                                    {
                                        bCrash = true;
                                        yCoordOffplanet[i] = t + 8; //We are in the next array
                                        break;
                                    }
                                }
                            }

                            //Offplanet = space
                            if (yCoordOffplanet[i] == -1)
                            {
                                yCoordOffplanet[i] = 16;
                            }
                        }

                        //Increment our index in the terrain
                        bkgIndex++;

                        //Check for bounds
                        if (bkgIndex >= 3200)
                            bkgIndex = 0;
                    }

                    //Go from left to right, find the smallest height.
                    int minHeight = 20;
                    // The starting value of 20 is above the largest possible sample, 16, so any
                    // sample replaces it.
                    for (int i = 0; i < iPlayerWidth / 2; i++)
                    {
                        if (minHeight > yCoordOffplanet[i])
                            minHeight = yCoordOffplanet[i];
                    }
                    //Now check if the ground under the lander is too uneven.
                    for (int i = 0; i < iPlayerWidth / 2; i++)
                    {
                        // More than 6 rows of difference across the footprint counts as rough
                        // ground and crashes the lander.
                        if (Math.Abs(yCoordOffplanet[i] - minHeight) > 6)
                        {
                            bBadLanding = true;
                            break;
                        }
                    }
										
                    //Check angle
                    if (pd.bRotate)
                    {
                        // With rotation physics the allowed tilt is within about 0.56 rad (about
                        // 32°) either side of upright; 5.72 is roughly 2π − 0.56. Without it the
                        // allowed tilt is within about 0.28 rad.
                        if (Math.Abs(rot) > 0.56 && Math.Abs(rot) < 5.72)
                        {
                            //Too steep
                            bBadLanding = true;
                        }
                    }                       
                    else if(Math.Abs(rot) > 0.28 && Math.Abs(rot) < 6) 
                    {
                        //Too steep
                        bBadLanding = true;
                    }

                    //Check landing speed and where the terrain was hit.
                    if (Math.Abs(pd.sX) > fMaxLandSpeedX || pd.sY > fMaxLandSpeedY || yCenter < 10)
                    {
                        bBadLanding = true;
                    }

                    //This is the landing pad index
                    int iPad = st / 640;

                    //Make sure we are in the center of a landing
                    //pad to gain points.
                    if (st + (iPlayerWidth/4) < landingPads[iPad + 5] &&
                        st > landingPads[iPad] &&
                        (int)pd.Y + myBKG.YOffset > landingPads[iPad + 10])
                    {
                        // A pad scores once per round of all five pads, and never twice in a row.
                        if (bLandSpotsUsed[iPad] == true || iLastLandSpot == iPad)
                        {
                            bNoScore = true;
                        }
                        else
                            bLandSpotsUsed[iPad] = true;

                        iLastLandSpot = iPad;
                    }
                    else
                        bNotOnLandingPad = true;

                    //Handle if there was a crash
                    if (bBadLanding)
                    {
                        //Make sure we only play the explosion sound once
                        if (bExplosionSoundPlayed == false)
                        {
                            bExplosionSoundPlayed = true;

                            //Play the sound.
                            seiExplosion.Play();
                        }

                        //Add the explosion
                        Vector2 explosionPos = new Vector2(0, 0);

                        explosionPos.X = (int)pd.X;
                        explosionPos.Y = (int)pd.Y;
                        // Ten particles of size 80 that live 2000 ms. This also cuts the crater
                        // and sets bExit.
                        AddExplosion(explosionPos, 10, 80.0f, 2000.0f, gameTime);

                        //Turn off the burners
                        iFlameTime = -1;
                        bLeftThrust = false;
                        bRightThrust = false;

                        //Kill the lander
                        pd.thrustOn = false;
                        pd.IsAlive = false;
                        // Rotation is zeroed, so the wreck and the readouts show an upright angle
                        // after a crash.
                        pd.Rotation = 0;
                        pd.RotationMomentum = 0;

                        //Get rid of the sound for left and right thrust
                        seiSide.Stop();
                    }
                    else
                    {
                        //Did we earn some bonus points?                         
                        if (!pd.bLanded && bNoScore == false && bNotOnLandingPad == false)
                        {
                            // Pad landing score: 100 per pad number (plus one) plus the remaining
                            // fuel. In rotation mode it is 1000 per pad number (plus one). For
                            // example, pad 2 with 600 fuel gives 900, or 3600 with rotation.
                            if (pd.bRotate) //10x multiplier on rotate
                                Score += 1000 * (iPad + 1) + (int)pd.Fuel;
                            else
                                Score += 100 * (iPad + 1) + (int)pd.Fuel;
                        }
                        else
                        {
                            // Any other good landing earns 150, or 1500 with rotation, but only if
                            // it is more than 100 columns from the last such landing.
                            if (System.Math.Abs(bkgIndex - landX) > 100)
                            {
                                if (pd.bRotate) //10x multiplier on rotate
                                    Score += 1500;
                                else
                                    Score += 150;
                            }
                            landX = bkgIndex;
                        }

                        //Only get fuel for scoring landings on a pad!
                        if (!bNoScore && !bNotOnLandingPad)
                        {
                            //Replenish our fuel.
                            pd.Fuel = 1000;
                        }

                        //Store where we are so we know when
                        //we take off from the ground.
                        fLandingAlt = pd.Y;

                        pd.bLanded = true;

                        //Only play the landing sound once
                        if (!bLandSoundPlayed)
                        {
                            //Make sure the landing sound is loud enough to hear...
                            seiLanded.Volume = 1f;
                            seiLanded.Play();

                            bLandSoundPlayed = true;
                        }
                    }
                    
                    //Remember the landing speed
                    if(fLandingSpeed == 0f)  
                    {
                        fLandingSpeed = pd.sY;
                    }     
                             
                    iBkgScroll = 0;
                    
                    //Kill all the speeds and rotations so we are
                    //just "caught" on the ground. 
                    pd.sX = 0;
                    pd.sY = 0;
                    pd.Rotation = 0;
                    pd.RotationMomentum = 0;
                    // Returning here skips the pad reset and GC.Collect below on every contact
                    // frame.
                    return;
                }
                else
                {
                    //Check to see if we have landed on all the land spots
                    if (bLandSpotsUsed[0] && bLandSpotsUsed[1] && bLandSpotsUsed[2] &&
                        bLandSpotsUsed[3] && bLandSpotsUsed[4])
                    {
                        //Clear out the landing spaces, so each one will earn points again.
                        bLandSpotsUsed[0] = false;
                        bLandSpotsUsed[1] = false;
                        bLandSpotsUsed[2] = false;
                        bLandSpotsUsed[3] = false;
                        bLandSpotsUsed[4] = false;
                    }
                }
            } //end alive
            GC.Collect();
        } //end CheckCrash()

        //This will add in the explosion
        private void AddExplosion(Vector2 explosionPos,
                                  int numberOfParticles,
                                  float size, float maxAge,
                                  GameTime gameTime)
        {
            //Create our own personal random object.
            Random rnd = new Random();
            //Add the particles for the explosion
            for (int i = 0; i < numberOfParticles; i++)
            {
                AddExplosionParticle(explosionPos, size,
                                     maxAge, gameTime);
            }

            //Figure out matrix for our particles
            float rand = rnd.Next(10);
            // Maps the explosion texture onto the screen: centred on its middle, turned by a
            // random whole number of radians from 0 to 9, shrunk to size / width × 0.25, and moved
            // to the crash point.
            Matrix Crater = Matrix.CreateTranslation(-explosionTexture.Width / 2,
                      -explosionTexture.Height / 2, 0) *
                      Matrix.CreateRotationZ(rand) *
                      Matrix.CreateScale((size / explosionTexture.Width) * 0.25f) *
                      Matrix.CreateTranslation(explosionPos.X,
                      explosionPos.Y, 0);

            //Change our terrain so we have new terrain.
            AddCrater(explosionColorArray, Crater);

            //Correct our lander position.
            pd.Y = myBKG.terrainContourOne[(int)pd.X];

            //Set our exit boolean for the explosion.
            bExit = true;
        } //end AddExplosion()
				
        //Add in one small part of the explosion
        private void AddExplosionParticle(Vector2 explosionPos,
                                          float explosionSize,
                                          float maxAge, GameTime gameTime)
        {
            //Create the new particle
            ParticleData particle = new ParticleData();
            //Create our own personal random object.
            Random random = new Random();
            particle.OrginalPosition = explosionPos;
            particle.Position = particle.OrginalPosition;
            // Age is measured in milliseconds of game time.
            particle.BirthTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
            particle.MaxAge = maxAge;
            particle.Scaling = 0.25f;
            particle.ModColor = Color.White;
            float size = (float)random.NextDouble() * explosionSize;
            Vector2 velocity = new Vector2(size, 0);

            // Random whole-degree direction, with a random speed up to explosionSize.
            float angle = MathHelper.ToRadians(random.Next(360));

            velocity = Vector2.Transform(velocity, Matrix.CreateRotationZ(angle));
            particle.Direction = velocity;
            particle.Accelaration = 3f * particle.Direction;
            // These later assignments replace the two above: the particle starts at twice the
            // velocity and decelerates at the same rate.
            particle.Direction = velocity * 2;
            particle.Accelaration = -particle.Direction;
            particleList.Add(particle);
        }

        //Move the particles around
        private void UpdateParticles(GameTime gameTime)
        {
            float now = (float)gameTime.TotalGameTime.TotalMilliseconds;

            for (int i = particleList.Count - 1; i >= 0; i--)
            {
                ParticleData currentParticle = particleList[i];
                float particleAge = now - currentParticle.BirthTime;

                //Remove the old particles.
                if (particleAge > currentParticle.MaxAge)
                {
                    particleList.RemoveAt(i);
                }
                else
                {
                    //Update our particles position
                    float relAge = particleAge / currentParticle.MaxAge;
                    // Quadratic motion: with Accelaration = -Direction, at relAge 1 the particle
                    // is 0.5 × Direction from its start, and slowing down.
                    currentParticle.Position = 0.5f  *
                                               currentParticle.Accelaration *
                                               relAge * relAge +
                                               currentParticle.Direction *
                                               relAge +
                                               currentParticle.OrginalPosition;

                    //Fade the particle out as it ages
                    float invAge = 1.0f - relAge;
                    // Fades linearly to fully transparent at MaxAge.
                    currentParticle.ModColor =
                          new Color(new Vector4(invAge, invAge,
                                                invAge, invAge));
                    Vector2 positionFromCenter = currentParticle.Position -
                                                 currentParticle.OrginalPosition;
                    float distance = positionFromCenter.Length();
                    // Particles grow as they spread: 0.25 scale at the centre, plus 1 for every
                    // 200 pixels of distance.
                    currentParticle.Scaling =
                            (50.0f + distance) / 200.0f;

                    //Store back the new position.
                    particleList[i] = currentParticle;
                }
            }
        }

        /// <summary>
        /// This will create the crater 
        /// for the explosion
        /// </summary>
        /// <param name="tex"></param>
        /// <param name="mat"></param>
        private void AddCrater(Color[,] tex, Matrix mat)
        {
            int width = tex.GetLength(0);
            int height = tex.GetLength(1);

            //Find out where we are in the texture grid
            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    if (tex[x, y].R > 20)
                    {
                        Vector2 point = new Vector2(x, y);
                        Vector2 transformedPoint =
                            Vector2.Transform(point, mat);
                        int xi = (int)transformedPoint.X;
                        int yi = (int)transformedPoint.Y;
                        // Column 0 and columns at or beyond screenWidth are skipped.
                        if (xi > 0 && xi < screenWidth &&
                            myBKG.terrainContourOne[xi] < yi)
                        {
                            myBKG.terrainContourOne[xi] = (short)yi;
                        }
                    }
                }
            }
        }
		
        //Get the colors for our explosion texture
        private Color[,] TextureTo2DArray(Texture2D texture)
        {
            Color[] colors1D = new Color[texture.Width * texture.Height];
            texture.GetData(colors1D);

            Color[,] colors2D = new Color[texture.Width, texture.Height];
            for (int x = 0; x < texture.Width; x++)
                for (int y = 0; y < texture.Height; y++)
                {
                    colors2D[x, y] = colors1D[x + y * texture.Width];
                }
            return colors2D;
        }


        private void DrawFlame(SpriteBatch sb, float fUp)
        {
            // Moves the flame 12 pixels from the lander centre in the direction of the nose angle.
            // The clamp below matches the 150-pixel floor used when drawing the lander.
            float offsetX = 12 * (float)Math.Cos(pd.Rotation + Math.PI / 2);
            float offsetY = 12 * (float)Math.Sin(pd.Rotation + Math.PI / 2);
            //Place the flame below the lander.
            Vector2 pos = new Vector2(0, 0);
            pos.X = pd.X + offsetX;
            pos.Y = pd.Y + offsetY;
            if (pos.Y < 153f + offsetY)
                pos.Y = 153f + offsetY;

            // The origin is the top centre of the flame, so it hangs from that point. Its length
            // scales with fUp.
            sb.Draw(thrustTexture[iFlameTime], pos, null, Color.Yellow,
                    pd.Rotation,
                    new Vector2(thrustTexture[iFlameTime].Width / 2, 0),
                    thrustScaling * fUp, SpriteEffects.None, 1f);
        }

        private void DrawSmoke(SpriteBatch sb, bool bLeft, bool bRight)
        {
            Vector2 pos = new Vector2(0, 0);
            pos.Y = pd.Y;
            if (pd.Y < 150f)
                pos.Y = 150f;

            // Right-stick thrust draws the left-side texture anchored at its right edge, so the
            // jet appears on the opposite side. Only one jet is drawn per frame.
            if (bRight)
            {
                pos.X = pd.X;
                sb.Draw(leftSideThrustTexture[iSideFlameTime], pos, null, Color.LightBlue,
                        pd.Rotation,
                        new Vector2(leftSideThrustTexture[iSideFlameTime].Width, 0),
                        thrustScaling, SpriteEffects.None, 1f);
                return;
            }

            if (bLeft)
            {
                pos.X = pd.X;
                sb.Draw(rightSideThrustTexture[iSideFlameTime], pos, null, Color.LightBlue,
                        pd.Rotation,
                        new Vector2(0, 0),
                        thrustScaling, SpriteEffects.None, 1f);
            }
        }

        /// <summary>
        /// Side jet: turns the spin towards negative rotation and burns 0.05 fuel. The totalSeconds
        /// argument is not used. It still runs at exactly 0 fuel.
        /// </summary>
        private void RotateLeft(double totalSeconds)
        {
            if (pd.Fuel < 0) { return; } 

            pd.RotationMomentum -= MathHelper.Pi / rotationCoeff;
            //Fuel being burned. 
            pd.Fuel -= 0.05f;
        }

        private void RotateRight(double totalSeconds)
        {
            if (pd.Fuel < 0) { return; } 

            pd.RotationMomentum += MathHelper.Pi / rotationCoeff;
            //Fuel being burned.
            pd.Fuel -= 0.05f;
        }
    }
}
