/// <summary>
/// Rooms of the world. Each name is also the room object's name and its XML file name.
/// </summary>
public enum Room
{
    BathroomBoy,
    BathroomGirl,
    Bedroom,
    Cafeteria,
    Downstairs,
    DumbClassroom,
    Dumpster,
    Gym,
    JanitorCloset,
    Lair,
    Lounge,
    NuggetCave,
    Office,
    Pedestal,
    Recess,
    SchoolYard,
    ScienceClassroom,
    SideYard,
    Underground,
    Upstairs,
    Woods
}
