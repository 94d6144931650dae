/// <summary>
/// The dialog box layouts MessageBoxManager holds.
/// </summary>
public enum MessageBoxTypeEnum
{
    Message,
    InputField,
    CurrencyReward,
}
