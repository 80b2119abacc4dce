/*
 * Shows one dance-move hint. init places and rotates the hint, starts a ring animation scaled to a
 * lead time in milliseconds and optionally shows a count image. For gesture moves it loads the
 * move image, a repeat count from a JSON summary and the sample gesture points, and puts the ring
 * and drag sign at the first point. After the lead time it plays a burst and replays the path on
 * the drag sign. Other moves instead run a highlight animation sized to the move duration. Pausing
 * the game freezes both animators and resuming restores their speeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelbeLia
{
    /// <summary>
    /// Shape of the JSON summary file. repeat is how many times the gesture path is replayed, and
    /// its fractional part picks the end point in GetLastPostion.
    /// </summary>
    [System.Serializable]
    public class MoveAnimInfo
    {
        public float repeat;
    }

    public class MoveHint : MonoBehaviour
    {
        public Image move;
        public GameObject ring;
        public GameObject dragSign;
        public GameObject number;
        public GameObject highlight;
        public GameObject gestureBomp;

        public AssetBundleLinkProperty moveAsset;
        public AssetBundleLinkProperty anisumAsset;
        public AssetBundleLinkProperty animConfigAsset;

        Animator ringAnim;
        Animator anim;
        MoveHintInfo m_moveInfo;
        List<PDollarGestureRecognizer.Point> pList;
        MoveAnimInfo animConfigInfo;
        float ringAnimSpeed;
        float animSpeed;

        public MoveHintInfo MoveInfo
        {
            get { return m_moveInfo; }
        }

        void Awake()
        {
            ringAnim = ring.GetComponent<Animator>();
            PauseGame.GetInstance().OnPauseGame += OnPauseGame;
        }

        void OnPauseGame(bool pause)
        {
            if (pause)
            {
                if (ringAnim != null)
                {
                    // Each speed is saved before it is zeroed so that resuming can restore it.
                    ringAnimSpeed = ringAnim.speed;
                    ringAnim.speed = 0f;
                }
                if (anim != null)
                {
                    animSpeed = anim.speed;
                    anim.speed = 0f;
                }
            }
            else
            {
                if (ringAnim != null)
                {
                    ringAnim.speed = ringAnimSpeed;
                }
                if (anim != null)
                {
                    anim.speed = animSpeed;
                }
            }
        }

        /// <summary>
        /// ringtime is in milliseconds; loadAnim runs before show, so the gesture points and ring
        /// position are ready before the hint becomes visible.
        /// </summary>
        public void init( MoveHintInfo info, int ringtime )
        {
            m_moveInfo = info;
            loadAnim();
            show(ringtime);
            if( m_moveInfo.anisum > 0 )
            {
                // The count's decimal point becomes a dash when filling the image path pattern,
                // e.g. 1.5 becomes 1-5.
                string anisumPath = string.Format(anisumAsset.relativePath, (m_moveInfo.anisum + "").Replace(".", "-"));
                BasicFunc.LoadImage(number.GetComponent<Image>(), anisumPath, true);
                number.GetComponent<RectTransform>().eulerAngles = Vector3.zero;
                number.SetActive(true);
            }
            StartCoroutine(startAnimation(ringtime));
        }

        void locateRing()
        {
            if (pList != null && pList.Count > 0)
            {
                Vector2 pos = new Vector2(pList[0].X, pList[0].Y);
                ring.GetComponent<RectTransform>().anchoredPosition = pos;
                dragSign.GetComponent<RectTransform>().anchoredPosition = pos;
            }
            dragSign.SetActive(false);
        }

        IEnumerator startAnimation(int ringtime)
        {
            // Waits ringtime/1000 seconds through the pause helper's timer before the move itself
            // starts.
            yield return StartCoroutine(PauseGame.GetInstance().WaitForSeconds(ringtime / 1000f));
            if (MoveTypeHelper.isGesture(m_moveInfo.type))
            {
                var bomp = GameObject.Instantiate(gestureBomp);
                BasicFunc.SetParent(bomp, gameObject);
                bomp.transform.position = ring.transform.position;
                Destroy(bomp, 1f);
                dragSign.SetActive(true);
                if (animConfigInfo != null)
                {
                    dragSign.GetComponent<MoveSphere>().run(m_moveInfo.duration / 1000f, pList, animConfigInfo.repeat);
                }
            }
            else
            {
                // A speed of 1000/duration makes a one-second clip span the move duration; e.g.
                // duration 500 gives speed 2, playing it in half a second.
                anim.speed = 1000f / m_moveInfo.duration;
            }
            if (number != null)
            {
                number.SetActive(false);
            }
            // The coroutine then waits the move duration before ending; nothing runs after that
            // wait.
            yield return StartCoroutine(PauseGame.GetInstance().WaitForSeconds(m_moveInfo.duration / 1000f));
        }

        void loadAnim()
        {
            // The first five characters of the move name are dropped to get the id used in the
            // asset paths and in the move_ sample key.
            string moveId = m_moveInfo.name.Substring(5);
            string moveImagePath = string.Format(moveAsset.relativePath, moveId, moveId, "thin");
            if (MoveTypeHelper.isGesture(m_moveInfo.type))
            {
                BasicFunc.LoadImage(move, moveImagePath, true);
                parseAnimConfig(moveId);
                locateRing();
            }
            else
            {
                anim = highlight.GetComponent<Animator>();
                anim.enabled = true;
                anim.speed = 0;
            }
        }

        void show(int ringtime)
        {
            GetComponent<RectTransform>().anchoredPosition = BasicFunc.parsePosition(m_moveInfo.position);
            GetComponent<RectTransform>().eulerAngles = new Vector3(m_moveInfo.vertical, m_moveInfo.horizontal, m_moveInfo.rotation);
            gameObject.SetActive(true);
            var ringAnim = ring.GetComponent<Animator>();
            // Same scaling as the highlight: e.g. a ringtime of 2000 ms gives speed 0.5, so a
            // one-second ring clip lasts two seconds.
            ringAnim.speed = 1000f / ringtime;
            ringAnim.enabled = true;
        }

        void parseAnimConfig(string moveId)
        {
            string path = string.Format(animConfigAsset.relativePath, moveId, moveId + "summary");
            TextAsset asset = ResourceManager.GetInstance().LoadResource<TextAsset>(path);
            // Without the summary file no config or points are kept, so the ring is not moved, no
            // path is replayed and GetLastPostion returns zero.
            if (asset == null)
            {
                return;
            }
            animConfigInfo = JsonUtility.FromJson<MoveAnimInfo>(asset.text);
            var points = GestureSamples.GetInstance().getGestureSample("move_"+ moveId).RawPoints;
            // Copies the sample's points into a new list.
            pList = new List<PDollarGestureRecognizer.Point>( points );
        }

        public Vector2 GetLastPostion()
        {
            if(pList == null || pList.Count == 0)
            {
                return Vector2.zero;
            }
            // A fractional repeat ends the path partway; e.g. 40 points and repeat 1.5 give remain
            // 0.5 and index 19. A fraction of 0.05 or less counts as a full pass ending at the
            // last point.
            float repeat = animConfigInfo.repeat;
            float remain = repeat - (int)repeat;
            int index = pList.Count - 1;
            if(remain > 0.05f)
            {
                index = (int)(pList.Count * remain) - 1;
            }
            var point = pList[index];
            var size = ring.transform.parent.GetComponent<RectTransform>().sizeDelta;
            // Subtracts half the parent's size, moving the origin from a corner to the parent's
            // centre.
            Vector2 pos = new Vector2(point.X - size.x / 2, point.Y - size.y / 2);
            return pos;
        }

    }

}
