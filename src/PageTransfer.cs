using UnityEngine;

public class PageTransfer : MonoBehaviour
{
    [SerializeField]
    private PageEnum page;

	// Use this for initialization
	private void Start () 
	{
		
	}

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Page and argument are passed as given; the page comes from the serialized field.
    /// </summary>
    public void Jump()
    {
        Singleton<PageController>.GetInstance().transferToNewPage(page, null);
    }
}
