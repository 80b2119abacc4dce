/*
 * Shows one server entry. SetInfo stores host and post, puts the name on the button and
 * "host:post" in the label, and AddListener attaches a click handler to the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseServerButton : MonoBehaviourExtend {

	[SerializeField] Text text;
	[SerializeField] Button button;
	[SerializeField] Text buttonText;

	string host = string.Empty;
	string post = string.Empty;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{		
	}

	public void SetInfo(string name, string host, string post)
	{
		this.host = host;
		this.post = post;
		buttonText.text = name;
		text.text = host +":"+ post;
	}

	public void AddListener(BasicFunc.ButtonClickFunc func)
	{
		BasicFunc.AddButtonClickEvent (button, func, null);

	}
}
