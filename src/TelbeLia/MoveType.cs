namespace TelbeLia
{
    /// <summary>
    /// Move types as the chart JSON numbers them: 0 a gesture, 1 to 8 the swipes, 9 a tap, 10 a
    /// shake. A swipe's direction comes from its number, (type - 1) × 45° clockwise from up (see
    /// NotesManager.preDealData and DirectionRecognizer), not from the member names.
    /// </summary>
    public enum MoveType
    {
        GESTURE = 0,
        IR_UP = 1,
        IR_DOWN = 2,
        IR_LEFT = 3,
        IR_RIGHT = 4,
        Double_IR_UP = 5,
        Double_IR_DOWN = 6,
        Double_IR_LEFT = 7,
        Double_IR_RIGHT = 8,
        CLICK = 9,
        SHAKE = 10
    }

    /// <summary>
    /// Which recognizer scores a move type; see MoveTypeHelper.
    /// </summary>
    public enum RecognizerType
    {
        GESTURE,
        CLICK,
        SHAKE,
        DIRECTION,
        UNKNOWN
    }

    /// <summary>
    /// Press, drag and release as Recognizer hands them on, positions in its local space.
    /// </summary>
    public delegate void MouseDownDelegate(UnityEngine.Vector2 pos);

    public delegate void MouseMoveDelegate(UnityEngine.Vector2 pos);

    public delegate void MouseUpDelegate();
}
