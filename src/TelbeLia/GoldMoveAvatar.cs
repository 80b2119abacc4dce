/*
 * Each createAvatar call spawns a copy of the avatar prefab as a child at unit scale and destroys
 * that copy 0.9 seconds later. Disabling the object clears all its children, including copies
 * still waiting to be destroyed.
 */
using UnityEngine;
using System.Collections;

namespace TelbeLia
{
    public class GoldMoveAvatar : MonoBehaviour
    {
        public GameObject goldMoveAvatar;
        public GameObject goldMoveLight;
        void Start()
        {
        }
        void OnDisable()
        {
            BasicFunc.ClearChildren(gameObject);

        }
        public void createAvatar()
        {

            GameObject avatar = GameObject.Instantiate(goldMoveAvatar) as GameObject;
            BasicFunc.SetParent(avatar, this.gameObject);
            BasicFunc.SetScale(avatar, 1f);
            StartCoroutine(stopAvatarAnimation(avatar));
        }
        IEnumerator stopAvatarAnimation(GameObject go)
        {
            yield return new WaitForSeconds(0.9f);
            Destroy(go);
        }
    }
}
