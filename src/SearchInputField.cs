/*
 * A text field with a drop-down of entries from a key-to-display dictionary. Update polls the text
 * every frame. On each change the drop-down is rebuilt from the entries whose display text or key
 * contains the typed text, ignoring case, highest score first. Choosing an entry writes its
 * display text into the field and passes its key to confirmDelegate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SearchInputField : MonoBehaviour
{
    /// <summary>
    /// Base for the sibling index; scores run from 1 to 3, so indices start near 1997.
    /// </summary>
    private const int MAX_MATCH_SCORE = 2000;

    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private GameObject scrollView;
    [SerializeField]
    private GameObject container;
    private string lastInput = string.Empty;
    private Dictionary<string, string> stringDic = new Dictionary<string, string>();
    public BasicDelegateV<string> confirmDelegate;

    private void Awake()
    {
        CloseDropDown();
        itemPrefab.SetActive(false);
    }

    // Use this for initialization
    private void Start () 
	{
		
	}

    // Update is called once per frame
    private void Update()
    {
        // Polling the text replaces a change event; SelectString sets lastInput first so its own
        // write is not treated as typing.
        if (lastInput != inputField.text)
        {
            lastInput = inputField.text;
            OnTextChanged(lastInput);
        }
    }

    private void OnTextChanged(string text)
    {
        // An empty field hides the drop-down without destroying the old entries; the next
        // non-empty text clears them.
        if (text.Length == 0)
        {
            CloseDropDown();
            return;
        }

        OpenDropDown();

        BasicFunc.ClearChildren(container);
        var matches = stringDic.Select(kvp => new { key = kvp.Key, disp = kvp.Value, matchScore = GetMatchScore(kvp.Value, kvp.Key, text) });
        foreach (var match in matches.OrderByDescending(m => m.matchScore))
        {
            if (match.matchScore > 0)
            {
                AddString(match.key, match.disp, match.matchScore);
            }
        }
    }

    private void OpenDropDown()
    {
        scrollView.SetActive(true);
    }

    private void CloseDropDown()
    {
        scrollView.SetActive(false);
    }

    public void InitStringList(Dictionary<string, string> dic)
    {
        stringDic = dic;
    }

    private void AddString(string key, string display, int matchScore)
    {
        var obj = Instantiate(itemPrefab);
        obj.SetActive(true);
        BasicFunc.SetParent(obj, container);
        // The index clamps to the last child; OnTextChanged adds entries in score order: display-text
        // matches first.
        obj.transform.SetSiblingIndex(MAX_MATCH_SCORE - matchScore);

        var text = obj.GetComponentInChildren<Text>();
        var button = obj.GetComponent<Button>();
        text.text = display;
        button.onClick.AddListener(() =>
        {
            SelectString(key, display);
        });
    }

    /// <summary>
    /// A display match adds 2 and a key match adds 1. Example: "ab" against display "Abc" and key
    /// "xyz" scores 2; matching both scores 3; matching neither scores 0, and that entry is
    /// skipped.
    /// </summary>
    private int GetMatchScore(string dispText, string keyText, string tar)
    {
        var res = 0;

        if (dispText.ToLower().Contains(tar.ToLower()))
        {
            res += 2;
        }
        if (keyText.ToLower().Contains(tar.ToLower()))
        {
            ++res;
        }
        return res;
    }

    private void SelectString(string str, string display)
    {
        CloseDropDown();
        lastInput = display;
        inputField.text = display;
        if (confirmDelegate != null)
        {
            confirmDelegate(str);
        }
    }
}
