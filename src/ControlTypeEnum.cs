/// <summary>
/// Battle control schemes: an on-screen stick, or swipes.
/// </summary>
public enum ControlTypeEnum
{
    Stick = 0,
    Swap = 1,
}
