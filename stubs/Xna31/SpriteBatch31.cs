// Stand-in for XNA 3.1's SpriteBatch.Begin(SpriteBlendMode, SpriteSortMode, SaveStateMode) and
// its two enums, handed on to MonoGame's Begin(SpriteSortMode, BlendState).
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }

    public enum SaveStateMode { None, SaveState }

    public static class SpriteBatch31
    {
        /// <summary>
        /// Only SpriteBatch draws in this game, so there is no other device state for
        /// SaveStateMode to keep.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            BlendState blend = BlendState.AlphaBlend;
            if (blendMode == SpriteBlendMode.None)
                blend = BlendState.Opaque;
            else if (blendMode == SpriteBlendMode.Additive)
                blend = BlendState.Additive;
            spriteBatch.Begin(sortMode, blend);
        }
    }
}
