/*
 * A serializable byte enum of 27 item features, numbered 0 to 26 in declaration order. Max follows
 * them at 27, which equals their count. Inserting a member renumbers every member after it.
 */
using System;

namespace Items
{
	[Serializable]
	public enum Features : byte
	{
		RocketSlot,
		RocketChance,
		ShieldSlot,
		ShieldChance,
		MoneyShield,
		SportyFroggy,
		RubyCoins,
		GemRush,
		GemIndicator,
		LetterIndicator,
		SlowMoPlatforms,
		WordHelper,
		RocketUpgrade,
		RocketMajorUpgrade,
		MagnetUpgrade,
		MagnetMajorUpgrade,
		BalloonUpgrade,
		BalloonMajorUpgrade,
		ShieldUpgrade,
		ShieldMajorUpgrade,
		ParachuteUpgrade,
		ParachuteMajorUpgrade,
		NetUpgrade,
		NetMajorUpgrade,
		AutoRocket,
		DoubleCoins,
		DoubleGems,
		Max
	}
}
