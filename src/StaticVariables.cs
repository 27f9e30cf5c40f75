/*
 * Holds game-wide values shared by the screens and decides whether a profile may buy the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MyLanderObj
{
    public static class StaticVariables
    {
        public static int pScore = 0;
        public static int playerIndex;
        public static PlayerIndex pIndex;

        public static bool controlConnected;
        public static bool playSound = true;
        public static string strE;
        public static void ResetVariables()
        {
            pScore = 0;
        }      

        public static bool CanBuyGame(PlayerIndex player)
        {
            // Buying needs a signed-in, non-guest profile on Live whose privileges allow
            // purchases; if any condition is missing, the method returns false.
            var gamer = Gamer.SignedInGamers[player];

            // return false in these cases
            if (gamer == null) return false;

            if (gamer.IsSignedInToLive == false) return false;

            if (gamer.IsGuest == true) return false;

            return (gamer.Privileges.AllowPurchaseContent);
        }
    
    }   
}
