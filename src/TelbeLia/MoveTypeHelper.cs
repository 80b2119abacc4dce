/*
 * Decides which recognizer kind handles a move type: three types map one-to-one, a contiguous
 * block of enum values maps to direction, and anything else maps to UNKNOWN. The int predicates
 * let callers that keep move types as raw numbers ask the same question.
 */
namespace TelbeLia
{
    public class MoveTypeHelper
    {
        public static RecognizerType getRecognizerTypeFromMoveType(MoveType movetype)
        {
            if (movetype == MoveType.GESTURE)
            {
                return RecognizerType.GESTURE;
            }
            if (movetype == MoveType.CLICK)
            {
                return RecognizerType.CLICK;
            }
            if (movetype == MoveType.SHAKE)
            {
                return RecognizerType.SHAKE;
            }
            // This is a range test on the underlying enum values, so every member declared between
            // IR_UP and Double_IR_RIGHT counts as a direction.
            if ((movetype >= MoveType.IR_UP) && (movetype <= MoveType.Double_IR_RIGHT))
            {
                return RecognizerType.DIRECTION;
            }
            return RecognizerType.UNKNOWN;
        }

        /// <summary>
        /// The raw int is cast without validation, so numbers with no MoveType member still go
        /// through the same comparisons.
        /// </summary>
        public static bool isClick(int movetype)
        {
            return (getRecognizerTypeFromMoveType((MoveType) movetype) == RecognizerType.CLICK);
        }

        public static bool isDirection(int movetype)
        {
            return (getRecognizerTypeFromMoveType((MoveType) movetype) == RecognizerType.DIRECTION);
        }

        public static bool isGesture(int movetype)
        {
            return (getRecognizerTypeFromMoveType((MoveType) movetype) == RecognizerType.GESTURE);
        }

        public static bool isShake(int movetype)
        {
            return (getRecognizerTypeFromMoveType((MoveType) movetype) == RecognizerType.SHAKE);
        }
    }
}
