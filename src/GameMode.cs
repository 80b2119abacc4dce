// GameMode: the kind of room a dance game runs in. BASIC is the party mode (server name "JDP"),
// CASUAL the multiplayer battle; NULL means none chosen. EnumNameInProtocolHelper maps the
// server names.
public enum GameMode
{
    NULL = 0,
    BASIC = 1,
    CASUAL = 2,
}
