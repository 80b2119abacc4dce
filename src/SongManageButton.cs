using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class SongManageButton : MonoBehaviour {
    private void Awake() {
		// Hidden unless the user is QC; a deactivated object skips Start, so the click handler is
		// then never added.
		gameObject.SetActive(Config.Data.userIsQC);
    }
    // Use this for initialization
    void Start() {
        BasicFunc.AddButtonClickEvent(gameObject.GetComponent<Button>(), () => {
            PageController.GetInstance().transferToNewPage(PageEnum.SONG_MANAGE_PAGE, null);
        }, null);      
    }

    // Update is called once per frame
    void Update() {
    }
}
