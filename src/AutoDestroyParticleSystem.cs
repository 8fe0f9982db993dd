/*
 * Destroys its GameObject once the ParticleSystem on it, children included, is no longer alive,
 * invoking the optional callback first; a coroutine started in Start checks this every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoDestroyParticleSystem : MonoBehaviour
{
    public System.Action callback
    {
        get;
        set;
    }

    // Start is called before the first frame update
    void Start()
    {
        var ps = GetComponent<ParticleSystem>();
        StartCoroutine(CoWaitDead(ps,
            () =>
            {
                // The callback is read only when the particles die, so it can be assigned any time
                // before then.
                callback?.Invoke();
                Destroy(gameObject);
            }
        ));
    }

    private IEnumerator CoDelayTime(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action?.Invoke();
    }

    private IEnumerator CoWaitDead(ParticleSystem ps, System.Action action)
    {
        while(true)
        {
            if (!ps.IsAlive(true))
            {
                break;
            }
            yield return null;
        }
        action?.Invoke();
    }
}
