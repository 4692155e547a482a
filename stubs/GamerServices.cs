// Stand-in for Xbox sign-in and marketplace (Microsoft.Xna.Framework.GamerServices): nobody is
// signed in, nothing opens and nothing is bought, so the game stays in trial. Only a test's own call
// (IsTrialMode is internal, visible to the tests) can switch it to a full licence.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Microsoft.Xna.Framework.Game game) : base(game) { }
	}

	public static class Guide
	{
		static volatile bool _isTrialMode = true;

		public static bool IsTrialMode
		{
			get { return _isTrialMode; }
			internal set { _isTrialMode = value; }
		}

		/// <summary>
		/// Whether a guide screen is open; none ever is.
		/// </summary>
		public static bool IsVisible { get { return false; } }

		public static void ShowSignIn(int paneCount, bool onlineOnly) { }

		public static void ShowMarketplace(PlayerIndex player) { }
	}

	public class Gamer
	{
		static readonly List<SignedInGamer> _signedInGamers = new List<SignedInGamer>();

		public static IList<SignedInGamer> SignedInGamers { get { return _signedInGamers.AsReadOnly(); } }
	}

	public class SignedInGamer : Gamer
	{
		public bool IsSignedInToLive { get { return false; } }
		public PlayerIndex PlayerIndex { get; private set; }
	}
}
