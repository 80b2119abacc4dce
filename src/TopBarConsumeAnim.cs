/*
 * Consume popup view: Init writes the count text and loads the icon image from the given path.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBarConsumeAnim : MonoBehaviour
{
    [SerializeField]
    private Text m_count;
    [SerializeField]
    private Image m_icon;

    public void Init(int count, string iconPath)
    {
        m_count.text = count.ToString();
        BasicFunc.LoadImage(m_icon, iconPath);
    }
}
