// FeatureDefaults: the base value of each feature before any passive item adds to it.
using System.Collections.Generic;

namespace Items
{
    /// <summary>
    /// Slots start at one, powerup upgrades at the powerup's duration in seconds, the double
    /// rewards at a multiplier of 1; chances, percentages and counts have no entry and start at 0.
    /// </summary>
    public static class FeatureDefaults
    {
        private static Dictionary<Features, ProtectedFloat> values = new Dictionary<Features, ProtectedFloat>
        {
            { Features.RocketSlot, 1f },
            { Features.ShieldSlot, 1f },
            { Features.RocketUpgrade, 3f },
            { Features.MagnetUpgrade, 10f },
            { Features.BalloonUpgrade, 5f },
            { Features.ParachuteUpgrade, 5f },
            { Features.NetUpgrade, 10f },
            { Features.DoubleCoins, 1f },
            { Features.DoubleGems, 1f },
        };

        public static bool TryGetValue(Features type, out ProtectedFloat value)
        {
            return values.TryGetValue(type, out value);
        }
    }
}
