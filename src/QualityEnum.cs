// QualityEnum: an avatar's quality grade, read from the settings' "Quality" letters. The values
// run 1..6, because AvatarQuality and AvatarBox use them as 1-based sprite indexes.
public enum QualityEnum
{
    C = 1,
    B = 2,
    A = 3,
    S = 4,
    SS = 5,
    SSS = 6,
}
