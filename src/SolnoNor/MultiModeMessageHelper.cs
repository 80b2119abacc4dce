/*
 * Message builder that MessageHelper.GetInstance selects in CASUAL mode; it adds nothing of its
 * own.
 */
using LitJson;

namespace SolnoNor {
public class MultiModeMessageHelper : MessageHelper {
    public MultiModeMessageHelper() {
    }
}
}
