/*
 * Plays the credit BGM, then loads the title scene once, the first frame the base layer's current
 * animation state has gone past its end (normalized time above 1).
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using External;

public class CreditController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("アニメーター")]
    Animator m_animator;
    bool m_isEnd = false;

    void Start()
    {
        SoundManager.instance.PlayBgm(SoundManager.BgmId.Credit);
    }

    void Update()
    {
        if (m_isEnd)
        {
            return;
        }

        if (1.0f < m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime)
        {
            m_isEnd = true;
            SceneLoadManager.instance.LoadNextScene(SceneLoadManager.SceneTitle);
        }
    }
}
