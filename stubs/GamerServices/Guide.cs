// Stand-in for Xbox LIVE's sign-in and marketplace services (Microsoft.Xna.Framework.GamerServices),
// which cannot be had here. Nobody can sign in, so the game stays a trial and the marketplace
// refuses; only a test may switch to the full version through Guide.SimulateTrialMode.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// The title has not been bought: true unless a test sets it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// Buying needs a signed-in player, and nobody is signed in here.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new GamerPrivilegeException();
        }
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public enum GamerPresenceMode
    {
        InGame,
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public class SignedInGamer
    {
        public AvatarDescription Avatar { get; private set; }
        public GamerPresence Presence { get; private set; }
    }

    public class SignedInGamerCollection
    {
        /// <summary>
        /// No player is ever signed in.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }
}
