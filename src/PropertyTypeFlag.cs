/// <summary>
/// Enum of "types of properties" for use in OnPhotonCustomRoomPropertiesChanged.
/// </summary>
/// <remarks>
/// This enum is for callbacks which use it to make clear what type of property changed.
///
/// The PropertyTypeFlag is specifically NOT for use when setting/getting properties!
///
/// As "flags", these named values can be combined (binary or) into a single value.
/// They can also be used with a binary "and" (&) to check for a given flag.
/// </remarks>
[System.FlagsAttribute]
public enum PropertyTypeFlag : byte
{
    /// <summary>Used when no type was selected.</summary>
    None = 0x00,

    /// <summary>Used when properties changed are type Game.</summary>
    Game = 0x01,

    /// <summary>Used when properties changed are type Actor.</summary>
    Actor = 0x02,

    /// <summary>Used when properties changed are type Game or of type Actor.</summary>
    GameAndActor = Game | Actor
}
