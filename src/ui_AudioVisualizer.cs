/*
 * Drives two bars of a visualizer material by setting "audioData0" and "audioData1" every frame,
 * along with the box count and a shader sample number. With m_autoPlay off, the values come from
 * two adjacent entries of BGMDataManager's SimpleDatas starting at SimplerOffset, scaled by
 * m_ScaleRate. With it on, they are random values within plus or minus m_ScaleRate. Either way,
 * each value eases from its previous value on the material with Lerp, so the material itself holds
 * the smoothing state between frames.
 */
using UnityEngine;

public class ui_AudioVisualizer : MonoBehaviourExtend
{
    public Material m_AudioVisualMat;
    public SimplerType m_AudioSimpler = SimplerType.S_1024;
    public int BoxNumber = 15;
    public int SimplerOffset =0; 
    public float m_ScaleRate = 1;
    public float speed = 1;
   
    private Texture2D m_AudioVisualTex;
    public bool m_autoPlay = false;
    private float[] m_simpleDatas;


    private int ShaderSimpleNum = 2;
    // Use this for initialization
    void Start()
    {
        m_simpleDatas = BGMDataManager.GetInstance().SimpleDatas;
        m_AudioVisualMat.SetInt("BoxNumber", BoxNumber);

        // Both values are zeroed at start, so the easing begins from rest.
        m_AudioVisualMat.SetFloat("audioData0", 0);
        m_AudioVisualMat.SetFloat("audioData1", 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_autoPlay)
        {                       
            AutoPlayWithoutBGM();
        }
        else
        {
            PlayWithBGM();
        }
    }

    void PlayWithBGM()
    {
        // Read again every frame, in case the data array has been replaced.
        m_simpleDatas = BGMDataManager.GetInstance().SimpleDatas;
        float pre;
        float post;
        
        
        //send data to 2 bars
        pre = m_AudioVisualMat.GetFloat("audioData0");
        // The index wraps into the array, so length 1024 and offset 1030 use entry 6, and the
        // second bar uses offset+1. Lerp clamps its t to 1, so a deltaTime*speed of 0.016 moves
        // 1.6% of the way per frame.
        post = Mathf.Lerp(pre, m_ScaleRate * m_simpleDatas[Mathf.Abs(this.SimplerOffset ) % m_simpleDatas.Length],  Time.deltaTime * speed );

        m_AudioVisualMat.SetFloat("audioData0", post);

        pre = m_AudioVisualMat.GetFloat("audioData1");
        post = Mathf.Lerp(pre, m_ScaleRate * m_simpleDatas[Mathf.Abs(this.SimplerOffset + 1) % m_simpleDatas.Length], Time.deltaTime * speed);


        m_AudioVisualMat.SetFloat("audioData1", post);

        m_AudioVisualMat.SetInt("BoxNumber", BoxNumber);
        m_AudioVisualMat.SetInt("_ShaderSimpleNum", ShaderSimpleNum);
    }

    void AutoPlayWithoutBGM()
    {
        float pre;
        float post;


        //send data to 2 bars
        pre = m_AudioVisualMat.GetFloat("audioData0");
        // Random.value minus 0.5, doubled and scaled, gives a target between -m_ScaleRate and
        // m_ScaleRate. A new target each frame, smoothed by the Lerp, produces jitter.
        post = Mathf.Lerp(pre, (UnityEngine.Random.value-0.5f) * m_ScaleRate*2, 
            Time.deltaTime * speed );                

        m_AudioVisualMat.SetFloat("audioData0", post);

        pre = m_AudioVisualMat.GetFloat("audioData1");
        post = Mathf.Lerp(pre, (UnityEngine.Random.value - 0.5f) * m_ScaleRate * 2, 
            Time.deltaTime * speed);


        m_AudioVisualMat.SetFloat("audioData1", post);

        m_AudioVisualMat.SetInt("BoxNumber", BoxNumber);
        m_AudioVisualMat.SetInt("_ShaderSimpleNum", ShaderSimpleNum);
    }





}
