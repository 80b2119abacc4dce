// GameState: the life of one GameBase: READY until it starts, START while it runs, END after.
public enum GameState
{
    READY = 0,
    START = 1,
    END = 2,
}
