// JDCStreamReader: the name the robot's connection uses for the message framing reader; it is
// GALVONEXStreamReader unchanged.
public class JDCStreamReader : GALVONEXStreamReader
{
}
