// IngameItemFactory: builds the pickup behind a U3DIngameItem for its item type.
using Items;

/// <summary>
/// Maps an item type to the pickup object that handles it, so callers hold only an IngameItemBase;
/// some types share one class and are told apart by a flag or by the type passed along.
/// </summary>
public static class IngameItemFactory
{
    public static IngameItemBase Factory(IngameItemTypes type, U3DIngameItem item)
    {
        switch (type)
        {
        case IngameItemTypes.Coin:
            // RubyCoins is the chance in percent that a coin comes as a ruby.
            return new CoinIngameItem(item, UnityEngine.Random.Range(0f, 100f) < FroggyItems.GetValue(Features.RubyCoins));
        case IngameItemTypes.Ruby:
            return new CoinIngameItem(item, true);
        case IngameItemTypes.Gem:
            return new GemIngameItem(item);
        case IngameItemTypes.Rocket:
            return new RocketIngameItem(item);
        case IngameItemTypes.Shield:
            return new ShieldIngameItem(item);
        // These five types all build a PowerupIngameItem, which receives the type to tell them
        // apart.
        case IngameItemTypes.CoinMagnet:
        case IngameItemTypes.Balloon:
        case IngameItemTypes.Parachute:
        case IngameItemTypes.Net:
        case IngameItemTypes.Die:
            return new PowerupIngameItem(item, type);
        case IngameItemTypes.MsyteryBox:
            return new MysteryBoxIngameItem(item);
        case IngameItemTypes.Resource:
            return new ThemeResourceIngameItem(item);
        case IngameItemTypes.CollectionItem:
            return new CollectionIngameItem(item);
        case IngameItemTypes.WordGameCharacter:
            // GenerateNextChar runs when each item is built, so each character item takes the next
            // character at that moment.
            return new WordGameCharIngameItem(item, WordGame.GenerateNextChar());
        case IngameItemTypes.ChallengeTicket:
            return new ChallengeTicketIngameItem(item);
        // Any type without a case throws, so a new IngameItemTypes value needs its own case here.
        default:
            throw new System.NotImplementedException();
        }
    }
}
