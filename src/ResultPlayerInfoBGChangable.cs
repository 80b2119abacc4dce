/*
 * Replaces the base row's empty SetBG with rank-based backgrounds for large games. Rank 1 is left
 * untouched. Ranks 2 and 3 take a sprite, frame color and background color from arrays. Any rank
 * above 3 hides the container and the frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPlayerInfoBGChangable : ResultPlayerInfo
{

    [SerializeField]
    private GameObject bgContainer;

    [SerializeField]
    private Image bgFrame;

    [SerializeField]
    private Image bgImage;

    [SerializeField]
    private Sprite[] bgSprites;

    [SerializeField]
    private Color32[] frameColor;

    [SerializeField]
    private Color32[] bgColor;

    protected override void SetBG(int rank, string playerID)
    {
        if (rank == 1)
            return; // 1st player don't need background

        if (rank > 3)
        {
            bgContainer.SetActive(false);
            bgFrame.gameObject.SetActive(false);
            return;
        }

        bgContainer.SetActive(true);
        // Rank 2 uses index 0 and rank 3 uses index 1, so each array needs at least two entries.
        int index = rank - 2;
        bgFrame.sprite = bgSprites[index];
        bgFrame.color = frameColor[index];
        // The frame is resized to the chosen sprite's own size, since the two sprites may differ.
        bgFrame.SetNativeSize();

        bgImage.color = bgColor[index];
        

    }
}
