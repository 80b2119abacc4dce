/*
 * On each entry into the Animator state, sets the "DoubleStep" integer to a counter that cycles 1,
 * 2, 3, 4, 0. It also fires one trigger picked at random from m_TriggerNames, whose names are
 * hashed once when the behaviour is enabled.
 */
using System;
using UnityEngine;
public class StartGamePageStateMachine : StateMachineBehaviour {

    public string[] m_TriggerNames;

    private int[] m_TriggerIDs;
    private int m_index;
    private int m_step;
    private int m_doubleStepID;
    
    void OnEnable()
    {
        m_step = 0;
        m_TriggerIDs = new int[m_TriggerNames.Length];
        for (int i = 0; i < m_TriggerIDs.Length; i++)
        {
            m_TriggerIDs[i] = Animator.StringToHash(m_TriggerNames[i]);
        }
        m_doubleStepID = Animator.StringToHash("DoubleStep");
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Random.value times the count, truncated, picks the index. For example, 3 names and 0.7
        // give index 2.
        m_index = (int)(UnityEngine.Random.value * m_TriggerIDs.Length);
        m_step++;
        // m_step is reset to 0 in OnEnable, so the first entry sets 1.
        m_step = m_step % 5;
        animator.SetInteger(m_doubleStepID, m_step);
        animator.SetTrigger(m_TriggerIDs[m_index]);
    }

}
