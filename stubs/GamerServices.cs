// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (the console's sign-in, presence and
// marketplace), which MonoGame does not have. One local player is signed in; the game is a trial
// (unpaid) and the marketplace buys nothing; the on-screen keyboard completes at once with the
// default text the caller passes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        public static bool IsVisible => false;

        /// <summary>Unpaid: no purchase is ever made here. Only a test may change it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player) { }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            return CompletedResult.Run(defaultText, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((CompletedResult)result).Value;
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(
            new List<SignedInGamer> { new SignedInGamer(PlayerIndex.One, "Player 1") });

        public string Gamertag { get; protected set; }

        public IAsyncResult BeginGetProfile(AsyncCallback callback, object state)
        {
            return CompletedResult.Run(null, callback, state);
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex index, string gamertag)
        {
            PlayerIndex = index;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; }
        public GamerPresence Presence { get; } = new GamerPresence();
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        // Nobody signs in or out after start-up here, so these are never raised.
        public static event EventHandler<SignedInEventArgs> SignedIn { add { } remove { } }
        public static event EventHandler<SignedOutEventArgs> SignedOut { add { } remove { } }
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers) { }

        /// <summary>The gamer signed in on that pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index) return gamer;
                return null;
            }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; set; }
    }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public enum GamerPresenceMode
    {
        AtMenu,
        SinglePlayer,
        LocalVersus,
        EditingLevel,
        ChallengeMode,
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent => true;
    }
}
