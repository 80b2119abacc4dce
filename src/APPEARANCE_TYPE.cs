// APPEARANCE_TYPE: avatar appearance levels as int constants; AvatarPage2 passes SKIN_HIGH as the
// Live2D motion priority (callers' default is 2), so it is the high one that takes over a
// running motion.
public static class APPEARANCE_TYPE
{
    public const int SKIN_HIGH = 3;
}
