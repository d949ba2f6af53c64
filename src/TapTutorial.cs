/*
 * Positions a tap-tutorial overlay: a block mask at x = 0 and two board masks at the given points.
 * The hint text goes beside whichever board mask leaves room, and a looping finger pulse plays.
 * SetMask does all of this and then activates the object.
 */
using UnityEngine;
using Holoville.HOTween;

public class TapTutorial : MonoBehaviour
{
    public Transform blockMask;
    public Transform boardMask1;
    public Transform boardMask2;

    public Transform finger;
    public Transform txt;

    public bool IsActive { get { return gameObject.activeSelf; } }
    public bool SetActive { set { gameObject.SetActive(value); } }


    public void SetMask(Vector3 _blockMaskPos, Vector3 _boardMask1Pos, Vector3 _boardMask2Pos)
    {
        // Only y is taken for the block mask; x is forced to 0.
        blockMask.position = new Vector3(0, _blockMaskPos.y, blockMask.localPosition.z);
        boardMask1.position = new Vector3(_boardMask1Pos.x, _boardMask1Pos.y, boardMask1.localPosition.z);
        boardMask2.position = new Vector3(_boardMask2Pos.x, _boardMask2Pos.y, boardMask2.localPosition.z);

        SetTextPosition(_boardMask1Pos.y, _boardMask2Pos.y);
        AnimateTapFinger();
        gameObject.SetActive(true);
    }

    private void AnimateTapFinger()
    {
        // Killing the tween by the finger's instance id first keeps repeated calls from stacking
        // pulse tweens.
        HOTween.Kill(finger.GetInstanceID());
        finger.transform.localScale = Vector3.one * 1.2f;
        Vector3 target = Vector3.one * 0.8f;
        // Loops(-1) repeats without end, scaling between 1.2 and 0.8 over one second per loop.
        TweenParms parms = new TweenParms().Prop("localScale", target).IntId(finger.GetInstanceID()).Loops(-1).Ease(EaseType.EaseInOutQuad);
        HOTween.To(finger.transform, 1, parms);
    }

    // 블록마스크는 항상 보드의 상단 간격에 붙어있음
    // 따라서 보드마스크의 y값만 비교해서 text포지션 조절
    private void SetTextPosition(float _mask1Y, float _mask2Y)
    {
        // If either mask sits above y = 3.5, the text goes 2.7 below the lower mask: masks 4 and 1
        // give y = -1.7. Otherwise it goes 2.7 above the higher mask: masks 2 and 1 give y = 4.7.
        if (_mask1Y > 3.5f || _mask2Y > 3.5f)
        {
            float boardMaskY = _mask1Y > _mask2Y ? _mask2Y : _mask1Y;
            txt.localPosition = new Vector3(0, boardMaskY - 2.7f, -22);
        }
        else
        {
            float boardMaskY = _mask1Y > _mask2Y ? _mask1Y : _mask2Y;
            txt.localPosition = new Vector3(0, boardMaskY + 2.7f, -22);
        }

    }
}
