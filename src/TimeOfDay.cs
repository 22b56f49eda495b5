/// <summary>
/// Parts of the school day, in order. Each name but Start is also the name of its scene.
/// </summary>
public enum TimeOfDay
{
    Start,
    BedroomTime,
    SchoolYardTime,
    MorningTime,
    LunchTime,
    RecessTime,
    SupportTime,
    LairTime,
    Lair2Time,
    EndTime,
    EndOfWorldTime
}
