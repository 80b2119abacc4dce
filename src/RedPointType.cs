// RedPointType: the things a red "new" dot can stand for (RedPointManager).
public enum RedPointType
{
    QUEST = 0,
    MAIL = 1,
    ZENVALOR = 2,
}
