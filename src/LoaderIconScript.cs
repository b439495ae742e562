using DG.Tweening;
using UnityEngine;

/// <summary>
/// Spins forever while enabled: each full turn resets to identity and starts another.
/// </summary>
public class LoaderIconScript : MonoBehaviour
{
    // Use this for initialization
    void OnEnable ()
    {
        Anim();
    }

    void Anim()
    {
        // Rotating -360 degrees with LocalAxisAdd gives one full clockwise turn in 3 seconds.
        transform.DORotate(new Vector3(0, 0, -360), 3f, RotateMode.LocalAxisAdd).OnComplete(Reset);
    }

    void Reset()
    {
        Init();
        Anim();
    }

    void Init()
    {
        transform.rotation =  Quaternion.identity; 
    }

    /// <summary>
    /// Killing the spin and putting the rotation back on disable means the icon always starts
    /// upright the next time it appears, with one spin.
    /// </summary>
    void OnDisable ()
    {
        transform.DOKill();
        Init();
    }
}
