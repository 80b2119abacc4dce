// ELoginAccountType: the kind of account a player logs in with. UNKNOWN (0) is what an empty
// PlayerPrefs "playerAccountType" reads as; NAME_BASIC is a typed name (guest), INNER_ID the
// server's own id, ZENVALOR_GUEST a guest of the Zenvalor SDK. SOCIAL_ACCOUNT_START is the SDK's
// social account, and every value from it on is a social account.
// ELoginAccountType_Extentions: isSocialAccount (SOCIAL_ACCOUNT_START and above) and
// isZenvalorAccount (the accounts that come through the Zenvalor SDK: its guest and its social
// account; other social kinds are not).
namespace JalveVia
{
    public enum ELoginAccountType
    {
        UNKNOWN = 0,
        NAME_BASIC = 1,
        INNER_ID = 2,
        ZENVALOR_GUEST = 3,
        SOCIAL_ACCOUNT_START = 4,
    }

    public static class ELoginAccountType_Extentions
    {
        public static bool isSocialAccount(this ELoginAccountType type)
        {
            return type >= ELoginAccountType.SOCIAL_ACCOUNT_START;
        }

        public static bool isZenvalorAccount(this ELoginAccountType type)
        {
            return type == ELoginAccountType.ZENVALOR_GUEST || type == ELoginAccountType.SOCIAL_ACCOUNT_START;
        }
    }
}
