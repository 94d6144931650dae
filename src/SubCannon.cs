/// <summary>
/// Secondary guns: they aim and fire as the main guns do, from their own slot; the profile counts
/// half their damage.
/// </summary>
public class SubCannon : MainCannon
{
}
