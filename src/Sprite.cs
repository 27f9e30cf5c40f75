using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MyLanderObj
{
    /// <summary>
    /// A textured panel drawn at Position with a uniform scale.
    /// </summary>
    class Sprite
    {
        // Declare a member called mSpriteTexture of type Texture2D. 
        // This will hold the texture for the Background object.
        private Texture2D mSpriteTexture;

        // This field will hold the actual size (dimensions) of the background, taking
        // scale into account.
        public Rectangle Size;

        // This field will hold the position of the top corner of the background on screen
        public Vector2 Position = new Vector2(0.0f, 0.0f);

        // This field will hold the scale of the background. For instance, a scale of 2.0f
        // will result in the background being drawn twice as big as its original dimensions and a scale
        // of 0.5f will result in the background being drawn half size.
        public float Scale = 1.0f;

        /// <summary>
        /// Used as the draw origin Y. For example, with 1200 and Position.Y 1050 at scale 1, the
        /// texture's top edge is at -150.
        /// </summary>
        public int iBkgYOffset;

        public void LoadContent(ContentManager theContentManager, string theAssetName)
        {

            mSpriteTexture = theContentManager.Load<Texture2D>(theAssetName);

            // Size takes Scale at load time, so Scale must be set before LoadContent. Later
            // changes to Scale do not update Size.
            Size = new Rectangle(0, 0,
                (int)(mSpriteTexture.Width * Scale),
                (int)(mSpriteTexture.Height * Scale));
        }

        public void Draw(SpriteBatch theSpriteBatch)
        {

            // Draw the sprite with the SpriteBatch. There is 1 overload to SpriteBatch.Draw that
            // takes exactly the following parameters.
            // Besides postion, we want to control scale so we use that SpriteBatch.Draw overload. 
            theSpriteBatch.Draw(mSpriteTexture,
                this.Position,
                new Rectangle(
                0, 0,
                mSpriteTexture.Width,
                mSpriteTexture.Height),
                Color.White,
                0.0f,
                new Vector2(0, iBkgYOffset),
                this.Scale,
                SpriteEffects.None,
                0.0f);


        }

    
    }
}
