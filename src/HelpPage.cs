/*
 * Base for help pages whose subclasses drive the shared HOTween sequence `seq`.
 */
using UnityEngine;
using Holoville.HOTween;

public class HelpPage : MonoBehaviour
{
    protected Sequence seq;

    public virtual void StartAnimation() { }
    public virtual void StopAnimation() { }
}
