/*
 * A guide popup that animates itself in on creation when a FullScreenWindowAnimator is attached
 * and plays a short squash emphasis once shown. It pulses its image whenever the bet text is
 * refilled and destroys its own GameObject after hiding.
 */
using DG.Tweening;
using UnityEngine;

public class UEGuideWindow : MonoBehaviour
{
    public TextBoxProxy _containerValue;
    public Transform _image;

    private FullScreenWindowAnimator _anim;

    private bool _isHiding;

    private void Awake()
    {
        _anim = GetComponent<FullScreenWindowAnimator>();
        if (_anim != null)
        {
            Show();
        }
    }

    public void Show()
    {
        if (_anim != null)
        {
            _anim.Show(this, Emphasize);
        }
    }

    public void Hide()
    {
        // Repeated Hide calls become no-ops, so destruction is requested once.
        if (_isHiding)
            return;
        _isHiding = true;

        if (_anim != null)
        {
            _anim.Hide(this, () =>
            {
                Destroy(gameObject);
            });
        }
        else
        {
            // Without an animator, the window is destroyed at once.
            Destroy(gameObject);
        }
    }

    public void Fill(double newBet)
    {
        _containerValue.text = HelperMethods.ConvertToShortNumberNotation3(newBet / 10d);

        // Pulses are tagged with this object's instance ID; killing with complete set first
        // finishes any running pulse, so scales do not stack.
        DOTween.Kill(GetInstanceID(), true);
        // Scales the image to 1.1 and back as two 0.2-second yoyo loops.
        _image.DOScale(1.1f, 0.2f).SetLoops(2, LoopType.Yoyo).SetId(GetInstanceID());
    }

    private void Emphasize()
    {
        Sequence seq = DOTween.Sequence();
        // Two squash steps of 0.2 seconds each play back to back, for 0.4 seconds in total.
        seq.
            Append(transform.DOScale(new Vector3(1.02f, 0.96f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo)).
            Append(transform.DOScale(new Vector3(1.007f, 1.007f, 1f), 0.1f).SetLoops(2, LoopType.Yoyo));
    }
}
