/*
 * Base for pausable scene objects: Pause sets m_isPause and freezes the Animator at speed 0;
 * Resume clears the flag and restores speed 1.
 */
using UnityEngine;

public class ObjectBase : MonoBehaviour {

    protected bool m_isPause;

    protected Animator  m_animator;

	public  virtual void Pause()
    {
        m_isPause = true;

        if (m_animator)
        {
            m_animator.speed = 0;
        }
    }

    public virtual void Resume()
    {
        m_isPause = false;

        if (m_animator)
        {
            m_animator.speed = 1;
        }

    }

}
