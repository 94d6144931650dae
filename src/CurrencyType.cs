/// <summary>
/// Every kind of currency: the wallets (Soft … Horn) and the kinds a cost may name as a requirement
/// (Level … SpecBattleship). The numbers are saved in every CurrencyCost, so new values go last.
/// </summary>
public enum CurrencyType
{
    Soft = 0,
    Hard = 1,
    Expirience = 2,
    FreeExp = 3,
    Premium = 4,
    Paint = 5,
    Flag = 6,
    Horn = 7,
    SpecDestroyer = 8,
    SpecCruiser = 9,
    SpecBattleship = 10,
    Level = 11,
    ShipLevel = 12,
    Specialization = 13
}
