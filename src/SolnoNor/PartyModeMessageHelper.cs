/*
 * Message builder that MessageHelper.GetInstance selects in BASIC mode; it adds nothing of its
 * own.
 */
using LitJson;

namespace SolnoNor {
public class PartyModeMessageHelper : MessageHelper {
    public PartyModeMessageHelper() {
    }
}
}
