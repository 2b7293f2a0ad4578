/*
 * Displays one trophy: its name, an owned/required card count, a set of completed or incomplete
 * objects, and an image downloaded by a FCQuadSpriteDownload found in its children or added in
 * Awake. SetTrophy can be called again on the same instance. PrepareCountRootAnimation hands the
 * count display to a FollowPosition tracking _countPosition, and ShowCountRootAnimation then fades
 * and scales it to full size and shows the vfx, which is created once and reused. TrophyClicked
 * passes the trophy to _onTrophyClick when one is set.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TrophyPrefab : MonoBehaviour
{
    [Header("UI")]
    public Button _button;
    public RawImage _trophyImage;
    public GameObject _loadingSpinner;
    public GameObject[] _completedObjects;
    public GameObject[] _incompletedObjects;
    public CanvasGroup _countRoot;
    public Transform _countPosition;
    public Transform _vfxRoot;
    public GameObject _buttonRoot;

    [Header("Texts")]
    public GameObject _nameRoot;
    public TextBoxProxy _nameText;
    public TextBoxProxy _completedCountText;
    public TextBoxProxy _incompletedCountText;

    [Header("AnimationTuning")]
    public float _countRootScale;
    public float _countRootAnimTime;

    [Header("Vfx")]
    public Transform _vfx;

    public Action<Trophy> _onTrophyClick;

    FCQuadSpriteDownload _trophyImageDownload;
    Trophy _trophy;
    GameObject _existingVfx;

    void Awake()
    {
        _trophyImageDownload = GetComponentInChildren<FCQuadSpriteDownload>();
        if(_trophyImageDownload == null)
        {
            _trophyImageDownload = gameObject.AddComponent<FCQuadSpriteDownload>();
            _trophyImageDownload._image = _trophyImage;
            _trophyImageDownload._useNativeSize = true;
        }

        // The spinner stays visible until TrophyImageLoaded hides it.
        _loadingSpinner.SetActive(true);
    }

    public void SetTrophy(Trophy trophy, bool collected, int cardsOwned, bool isButton = false, bool showName = true)
    {
        _trophy = trophy;

        if(showName)
        {
            _nameRoot.SetActive(true);
            _nameText.text = trophy._trophyName;
        }
        else
        {
            _nameRoot.SetActive(false);
        }

        var textToUse = collected ? _completedCountText : _incompletedCountText;
        // For example, 3 cards owned of 5 required shows "3/5" in whichever text matches the
        // collected state.
        textToUse.text = $"{cardsOwned}/{trophy._requiredCards.Count}";

        if(collected)
        {
            for(int i = 0, count = _completedObjects.Length; i < count; i++)
            {
                _completedObjects[i].SetActive(true);
            }

            for(int i = 0, count = _incompletedObjects.Length; i < count; i++)
            {
                _incompletedObjects[i].SetActive(false);
            }
        }
        else 
        {
            for(int i = 0, count = _completedObjects.Length; i < count; i++)
            {
                _completedObjects[i].SetActive(false);
            }

            for(int i = 0, count = _incompletedObjects.Length; i < count; i++)
            {
                _incompletedObjects[i].SetActive(true);
            }
        }

        // The button is interactable and shown only when isButton is true.
        _button.interactable = isButton;
        _buttonRoot.gameObject.SetActive(isButton);

        // The handler is on once however often a reused instance is set.
        _trophyImageDownload.OnLoad -= TrophyImageLoaded;
        _trophyImageDownload.OnLoad += TrophyImageLoaded;
        _trophyImageDownload.DownloadAndReplaceInternalTextureCacheToDisk(trophy.FullFileName, DownloadRequestSource.CollectibleCards, null);

        // Hides the vfx left from an earlier showing; ShowCountRootAnimation turns it back on.
        if(_existingVfx != null)
        {
            _existingVfx.SetActive(false);
        }
    }

    void TrophyImageLoaded()
    {
        _loadingSpinner.SetActive(false);
        _trophyImage.gameObject.SetActive(true);

        // A zero _artPosition keeps the image's layout position from the prefab.
        if(_trophy._artPosition != Vector2.zero)
        {
            _trophyImage.rectTransform.anchoredPosition = _trophy._artPosition;
        }
    }

    public void PrepareCountRootAnimation(FollowPosition newParent)
    {
        _countRoot.alpha = 0f;
        // The count root starts invisible at _countRootScale, and ShowCountRootAnimation tweens it
        // to alpha 1 and scale 1.
        _countRoot.transform.localScale = new Vector3(_countRootScale,_countRootScale,_countRootScale);
        // Passing false keeps the local scale set above and lets the zero local position place it
        // exactly on the follower.
        _countRoot.transform.SetParent(newParent.transform, false);
        _countRoot.transform.localPosition = Vector3.zero;
        newParent._posToFollow = _countPosition;
    }

    public void ShowCountRootAnimation()
    {
        _countRoot.DOFade(1f,_countRootAnimTime);
        // The vfx appears only after the scale tween completes; it is instantiated the first time
        // and reactivated on every later showing.
        _countRoot.transform.DOScale(1f, _countRootAnimTime).SetEase(Ease.InCirc).OnComplete(()=>
        {
            if(_existingVfx != null)
            {
                _existingVfx.SetActive(true);
            }
            else
            {
                var vfx = FCUtils.InstantiateAsChild(_vfx, _vfxRoot);
                _existingVfx = vfx.gameObject;
            }
        });
    }

    public void TrophyClicked()
    {
        if(_onTrophyClick != null)
        {
            _onTrophyClick(_trophy);
        }
    }
}
