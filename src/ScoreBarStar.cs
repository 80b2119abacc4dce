/*
 * Drives one star on the score bar through four states: hidden, grey (bottom star), appearing, and
 * lit. Appear works only once until Init resets the star. It spawns a transition effect, hides
 * both stars, and after APPEAR_ANIMATION_TIME swaps the effect for the lit star. Light, Jump and
 * MoveLight play clips only on stars that are currently active, so calling them early has no
 * visible effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBarStar : MonoBehaviourExtend
{
    private const float APPEAR_ANIMATION_TIME = 1.7f;
    [SerializeField]
    private GameObject bottomStar;
    [SerializeField]
    private GameObject lightStar;
    [SerializeField]
    private GameObject becomeStarPrefab;

    [SerializeField]
    private Animator bottomStarAnimator;
    [SerializeField]
    private Animator lightStarAnimator;
    [SerializeField]
    private Animator moveLightAnimator;

    /// <summary>
    /// Guards Appear so that the transition plays only once per Init.
    /// </summary>
    private bool isAppear = false;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
        HideStar(bottomStar);
        HideStar(lightStar);

        // Appear registers its delayed reveal on this same object through AnimationManager, and
        // Init clears the animations registered there.
        AnimationManager.RemoveAllAnimations(gameObject);

        isAppear = false;
    }

    public void Hide()
    {
        Init();
    }

    public void Light()
    {
        if (lightStar.activeSelf)
        {
            lightStarAnimator.Play("light");
        }
    }

    public void Jump()
    {
        if (bottomStar.activeSelf)
        {
            bottomStarAnimator.Play("jump");
        }
        if (lightStar.activeSelf)
        {
            lightStarAnimator.Play("jump");
        }
    }

    public void LightJump()
    {
        if (bottomStar.activeSelf)
        {
            bottomStarAnimator.Play("jump");
        }
        if (lightStar.activeSelf)
        {
            lightStarAnimator.Play("light_jump");
        }
    }

    public bool Appear()
    {
        if (isAppear)
        {
            return false;
        }
        isAppear = true;

        // Clears earlier animations on this object before queuing the delayed reveal below.
        AnimationManager.RemoveAllAnimations(gameObject);

        GameObject becomeStar = GameObject.Instantiate(becomeStarPrefab);
        becomeStar.SetParent(gameObject);
        becomeStar.SetX(0);
        becomeStar.SetY(0);

        HideStar(bottomStar);
        HideStar(lightStar);

        // After 1.7 seconds the effect object is destroyed and the lit star is shown in its "stop"
        // state.
        AnimationManager.AddAnimation<JDAnimationDelay>(gameObject, APPEAR_ANIMATION_TIME,
            (ba) =>
            {
                Destroy(becomeStar);
                ShowStar(lightStar);
            }
        );

        return true;
    }

    private void HideStar(GameObject star)
    {
        star.SetActive(false);
    }

    private void ShowStar(GameObject star)
    {
        star.SetActive(true);
        // Needs an Animator on the star object itself; it is separate from the serialized animator
        // fields.
        star.GetComponent<Animator>().Play("stop");
    }

    public void MoveLight()
    {
        if (lightStar.activeSelf)
        {
            moveLightAnimator.gameObject.SetActive(true);
            moveLightAnimator.Play("move_light");
        }
    }

    /// <summary>
    /// Resets everything first, so a star that had appeared or was waiting to appear goes back to
    /// grey.
    /// </summary>
    public void GreyAppear()
    {
        Init();
        ShowStar(bottomStar);
    }
}
