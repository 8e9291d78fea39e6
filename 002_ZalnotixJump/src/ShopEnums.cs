/// <summary>
/// Shop enumerations, all stored as bytes except ePurchaseType. eProductIDs numbers its 17 product
/// IDs from 0 to 16 in order, and eRewardType mixes explicit values with one implicit value.
/// </summary>
public enum eCurrencyType : byte
{
	RealMoney,
	Gem
}

public enum eProductIDs : byte
{
	FJ2_GEM_2X,
	FJ2_GEM_PACK_1,
	FJ2_GEM_PACK_2,
	FJ2_GEM_PACK_3,
	FJ2_GEM_PACK_4,
	FJ2_GEM_PACK_5,
	FJ2_GEM_PACK_6,
	FJ2_COIN_2X,
	FJ2_COIN_PACK_1,
	FJ2_COIN_PACK_2,
	FJ2_COIN_PACK_3,
	FJ2_COIN_PACK_4,
	FJ2_TICKET_PACK_1,
	FJ2_TICKET_PACK_2,
	FJ2_TICKET_PACK_3,
	FJ2_TICKET_PACK_4,
	FJ2_TICKET_PACK_5
}

public enum eProductType : byte
{
	Permanent,
	Consumable
}

public enum ePurchaseType
{
	Start,
	Purchase,
	Restore
}

public enum eRewardType : byte
{
	Coin = 132,
	Gem = 133,
	Ticket = 134,
	Distance = 135,
	Coin2x = 6,
	Gem2x = 7,
	time = 136,
	top = 137,
	/// <summary>
	/// Nothing takes the value after top, so it is 138.
	/// </summary>
	Nothing
}
