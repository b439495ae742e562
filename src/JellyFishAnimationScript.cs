/*
 * Loops a DOTween jellyfish swim on Target: a rise with a sideways push, then a slower sink that
 * flips the direction and starts the next rise. Disabling the object kills the tweens and puts
 * Target back at its local origin.
 */
using DG.Tweening;
using UnityEngine;

public class JellyFishAnimationScript : MonoBehaviour
{
    public Transform Target;
    Animator _animator;
    
    int direction = 1;
    int _moveOffset = 1;

    void Awake()
    {
        _animator = Target.GetComponent<Animator>();
    }

    public void StartSwim()
    {
        Swim(direction);
    }

    void Swim(int i)
    {
        if (transform.gameObject.activeSelf)
        {
            _animator.SetTrigger("Flow");
            // With an offset of 1, direction 1 moves by (3, 1) and direction -1 moves by (-1, 1).
            // The sinks cancel the height, so two cycles net two units to the right.
            Target.transform.DOLocalMove(Target.transform.localPosition + new Vector3(direction < 0 ? _moveOffset * direction : _moveOffset * (direction * 3), _moveOffset), 0.8f).SetEase(Ease.OutQuad).OnComplete(Descend);
        }
    }
    
    void Descend()
    {
        direction = -direction;
        Target.transform.DOLocalMove(Target.transform.localPosition + Vector3.down, 1.5f).SetEase(Ease.OutSine).OnComplete(StartSwim);
    }

    void StopTweens()
    {
        DOTween.Kill(Target);
    }
    
    void OnDisable()
    {
        StopTweens();
        ResetPos();
    }
    
    void ResetPos()
    {
        Target.transform.localPosition = Vector3.zero;
    }
}
