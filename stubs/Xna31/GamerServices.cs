// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices (Guide, Gamer, SignedInGamer,
// GamerServicesComponent). No sign-in, marketplace or licence service exists here: nobody is
// signed in, the marketplace and sign-in calls only say on standard output what was asked, the
// guide is never visible, and the game is always a trial.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        /// <summary>
        /// Kept for the game's own call; it does not change IsTrialMode.
        /// </summary>
        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// Only a test's own call sets this; nothing in the game or its start can.
        /// </summary>
        internal static bool FullVersionForTest;

        public static bool IsTrialMode { get { return !FullVersionForTest; } }

        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide: marketplace asked for " + player);
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Guide: sign-in asked (" + paneCount + " pane, online only: " + onlineOnly + ")");
        }

        /// <summary>
        /// There is one storage device, so the selector picks it at once and calls back before it
        /// returns.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            SelectorResult result = new SelectorResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((SelectorResult)result).Device;
        }

        sealed class SelectorResult : IAsyncResult
        {
            public readonly StorageDevice Device = new StorageDevice();
            readonly object state;

            public SelectorResult(object state) { this.state = state; }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }
    }

    /// <summary>
    /// Nobody can sign in here, so every slot is empty.
    /// </summary>
    public sealed class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public sealed class SignedInGamer : Gamer
    {
        SignedInGamer() { }

        public bool IsSignedInToLive { get { return false; } }
        public bool IsGuest { get { return false; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }
}
