/*
 * Greys or colours a button's backgrounds and shadows by overriding two hooks of UICommonButton.
 * On first use, Init gives each background image its own copy of the grayscale material and
 * records each shadow's colour. Gray mode then sets a shader float and a gray shadow colour, and
 * colour mode restores both.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICommonButtonDisableFx : UICommonButton
{
    public Image[] m_BGImages;
    public Shadow[] m_Shadows;

    public Material m_RGB2GrayMtr;

    Color[] m_ShadowColors;
    bool isInit = false;

    void Init()
    {
        if (isInit) return;

        for (int i = 0; i < m_BGImages.Length; ++i)
        {
            // Each image gets its own copy, so setting the float for one button does not change
            // others that share m_RGB2GrayMtr.
            Material mtr = Material.Instantiate(m_RGB2GrayMtr);
            m_BGImages[i].material = mtr;
        }

        m_ShadowColors = new Color[m_Shadows.Length];
        for (int i = 0; i < m_Shadows.Length; ++i)
        {
            // Recorded once, before any graying, so that ChangeTheBGToColor can restore them.
            m_ShadowColors[i] = m_Shadows[i].effectColor;
        }

        isInit = true;
    }

    protected override void ChangeTheBGToGray()
    {
        Init();

        for (int i = 0; i < m_BGImages.Length; ++i)
        {
            // The "_GrayToRGB" property is set to 1 for gray, and ChangeTheBGToColor sets it to 0.
            m_BGImages[i].material.SetFloat("_GrayToRGB", 1);
        }

        for (int i = 0; i < m_Shadows.Length; ++i)
        {
            m_Shadows[i].effectColor = Color.gray;
        }
    }

    protected override void ChangeTheBGToColor()
    {
        Init();

        for (int i = 0; i < m_BGImages.Length; ++i)
        {
            m_BGImages[i].material.SetFloat("_GrayToRGB", 0);
        }

        for (int i = 0; i < m_Shadows.Length; ++i)
        {
            m_Shadows[i].effectColor = m_ShadowColors[i];
        }
    }
}
