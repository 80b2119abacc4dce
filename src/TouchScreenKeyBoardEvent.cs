// TouchScreenKeyBoardEvent: the start scene creates this singleton early; nothing in the game
// asks it anything yet, so it holds no state.
public class TouchScreenKeyBoardEvent : Singleton<TouchScreenKeyBoardEvent>
{
    private TouchScreenKeyBoardEvent()
    {
    }
}
