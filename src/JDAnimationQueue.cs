/*
 * Plays existing animations one after another by chaining their end callbacks, for a set number of
 * passes or forever. SetData disables each child and keeps it alive when it ends. Each child's
 * callback enables the next child, and the last child's callback counts a pass and then either
 * ends the queue or wraps to the first. OnAnimationStart enables the first child, and removing the
 * queue removes every child.
 */
using System.Collections.Generic;
using UnityEngine;

public class JDAnimationQueue : BaseAnimation
{
    int m_itimes;
    List<BaseAnimation> m_animations = new List<BaseAnimation>();

    public JDAnimationQueue SetData(int itimes, params BaseAnimation[] animations)
    {
        m_animations.Clear();
        for (int i = 0; i < animations.Length; ++i)
        {
            m_animations.Add(animations[i]);
        }

        // Zero passes or no animations end the queue at once; with the default m_bRemoveWhenEnd
        // this destroys the queue's own object.
        if (itimes == 0 || animations.Length == 0)
        {
            EndAnimation();
            return this;
        }

        // Shared by the last child's callback through the closure. With itimes 2 and children A,B,
        // the order is A,B,A,B, then end; a negative itimes never reaches the end test and loops
        // forever.
        int count = 0;
        for (int i = 0; i < m_animations.Count; ++i)
        {
            m_animations[i].m_bRemoveWhenEnd = false;
            // Children wait disabled; enabling one later restarts it, because OnDisable cleared
            // its start flag.
            m_animations[i].enabled = false;
            if (i == (m_animations.Count - 1))
            {
                m_animations[i].SetCallback(ba =>
                {
                    count++;
                    if (itimes > 0 && count >= itimes)
                    {
                        EndAnimation();
                    }
                    else
                    {
                        RunNextAnimation(ba);
                    }
                });
            }
            else
            {
                m_animations[i].SetCallback(ba =>
                {
                    RunNextAnimation(ba);
                });
            }
        }
        return this;
    }

    protected override void OnAnimationStart()
    {
        if (m_animations.Count > 0)
        {
            m_animations[0].enabled = true;
        }
    }

    private void RunNextAnimation(BaseAnimation ba)
    {
        // Finds the finished child by reference; after the last index, it wraps to 0.
        int c = m_animations.IndexOf(ba);
        if (c < 0)
        {
            Debug.LogError("error in animations queue");
            return;
        }
        int iNext = c + 1;
        if (iNext == m_animations.Count)
        {
            iNext = 0;
        }
        m_animations[iNext].enabled = true;
    }

    protected override void OnAnimationRemoved()
    {
        for (int i = 0; i < m_animations.Count; ++i)
        {
            m_animations[i].RemoveAnimation();
        }
    }
}
