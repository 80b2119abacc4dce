/*
 * An empty UI-checkable component; AccountManagePanel only references it and toggles its object.
 */
namespace SymeDor {
    public class SocialBindInfo : MonoBehaviourUICheckable {
	    #region UI绑定成员变量
        #endregion
    }
}
