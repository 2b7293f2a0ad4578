using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

public class StaticFeatureStartScreenLights : StaticFeatureStartScreen
{
    public GameObject _startEffectParticlesParent;
    public ParticleSystem[] _startEffectParticles;
    public TextMeshProUGUI _bonusText;
    public Image _blackHaze;
    public TextMeshProUGUI _freeSpinsTotalText;
    public TextMeshProUGUI _themeNameText;
    public CanvasGroup _bodyTexts;
    public TextMeshProUGUI _startText;

    public bool _useFreeGamesVoiceOvers;
    public float _extraStartDelay;

    public bool _useGenericFreeSpinsMusic = true;
    public float _descriptionDelayTime = 3.5f;
    public FreeSpinSounds[] _customSounds;

    private int _freeGames;
    private AudioVoPack _globalVo;

    private bool _autoDestroy;

    public event System.Action OnShowDescriptionPage;
    public event System.Action OnShowStartPage;

    [System.Serializable]
    public class FreeSpinSounds
    {
        public enum SoundType
        {
            FreeSpin,
            DescriptionScreen,
            BonusScreen,
            StartScreen
        }

        public FCSoundClip _soundClip;
        public SoundType _type;
        public int _freeSpins;
        public float _delay;
    }

    public void Awake()
    {
        _freeGames = SlotMachine.instance._model._numFreeSpins;

        if (_freeSpinsTotalText != null)
        {
            _freeSpinsTotalText.text = _freeGames.ToString();
        }

        if (_themeNameText != null)
        {
            _themeNameText.text = SlotMachine.instance._themeConfig._name;
        }

        _globalVo = AudioPlayer.instance._globalVo;
    }

    public override void Show(bool autoDestroy = false)
    {
        base.Show();
#if UNITY_EDITOR
        ZENLANIX.Debug.Log(this.GetType().Name + " Show");
#endif
        _autoDestroy = autoDestroy;

        // Turn on top level GO
        gameObject.SetActive(true);
        _shown = true;

        // Start up coroutine
        StartCoroutine(ShowCor());
    }

    IEnumerator ShowCor()
    {
        _bonusText.gameObject.SetActive(true);
        DOTween.ToAlpha(() => _bonusText.color, x => _bonusText.color = x, 0f, 0.5f).From();

        _blackHaze.gameObject.SetActive(true);
        DOTween.ToAlpha(() => _blackHaze.color, x => _blackHaze.color = x, 0f, 1f).From();

        if (!TryPlayCustomSound(FreeSpinSounds.SoundType.BonusScreen))
        {
            AudioPlayer.instance.PlaySoundEffect(_globalVo._lights_VO_bonus, onStart: (source) =>
            {
                if (_useGenericFreeSpinsMusic)
                {
                    MusicController.instance.Play(AudioPlayer.instance._globalAudio._bonusMusicClip);
                }
            });
        }

        yield return new WaitForSeconds(0.5f);

        //Burst the light particles
        _startEffectParticlesParent.SetActive(true);

        yield return new WaitForSeconds(2.0f);

        // Turn off the emission for these particles
        int totalParticles = _startEffectParticles.Length;
        for (int i = 0; i < totalParticles; ++i)
        {
            _startEffectParticles[i].enableEmission = false;
        }

        UITools.TweenTextOutLeft(_bonusText.transform);
        DOTween.ToAlpha(() => _bonusText.color, x => _bonusText.color = x, 0f, 1f).OnComplete(() => _bonusText.gameObject.SetActive(false));

        //Show FreeSpin Text
        if (OnShowDescriptionPage != null)
        {
            OnShowDescriptionPage();
        }

        TryPlayCustomSound(FreeSpinSounds.SoundType.DescriptionScreen);

        _bodyTexts.gameObject.SetActive(true);

        UITools.TweenTextInFromRight(_bodyTexts.transform);
        DOTween.To(() => _bodyTexts.alpha, x => _bodyTexts.alpha = x, 0f, 1f).From();

        if (_useFreeGamesVoiceOvers)
        {
            if(!TryPlayCustomSound(FreeSpinSounds.SoundType.FreeSpin, _freeGames))
            {

                FCSoundClip vo = GetFreeGameTotalSound(_freeGames);
                if (vo != null && vo._audioClip != null)
                {
                    AudioPlayer.instance.PlaySoundEffect(vo);
                }
            }
        }

        // pause the screen for the theme to display
        yield return new WaitForSeconds(_descriptionDelayTime);

        //slide out info
        UITools.TweenTextOutLeft(_bodyTexts.transform);

        yield return new WaitForSeconds(_extraStartDelay);

        //Show Start Screen
        if (OnShowStartPage != null) { OnShowStartPage(); }
        _startText.gameObject.SetActive(true);
        DOTween.To(() => _bodyTexts.alpha, x => _bodyTexts.alpha = x, 0f, 1f).OnComplete(() => _bodyTexts.gameObject.SetActive(false));

        UITools.TweenTextInFromRight(_startText.transform);
        DOTween.ToAlpha(() => _startText.color, x => _startText.color = x, 0f, 1f).From();

        // let the start screen display
        yield return new WaitForSeconds(1f);

        if (!TryPlayCustomSound(FreeSpinSounds.SoundType.StartScreen))
        {
            AudioPlayer.instance.PlaySoundEffect(_globalVo._startVO);
        }

        DOTween.ToAlpha(() => _startText.color, x => _startText.color = x, 0f, 1f);
        _startText.transform.DOScale(2f, 1f);

        DOTween.ToAlpha(() => _blackHaze.color, x => _blackHaze.color = x, 0f, 1f).OnComplete(() => Hide());
    }

    private bool TryPlayCustomSound(FreeSpinSounds.SoundType type, int freespins = -1)
    {
        for (int i = 0; i < _customSounds.Length; i++)
        {
            if (_customSounds[i]._type == type && (type != FreeSpinSounds.SoundType.FreeSpin || freespins == _customSounds[i]._freeSpins))
            {
                AudioPlayer.instance.PlaySoundEffect(_customSounds[i]._soundClip, _customSounds[i]._delay);
                return true;
            }
        }
        return false;
    }

    FCSoundClip GetFreeGameTotalSound(int freeGames)
    {
        switch (freeGames)
        {
            case 7:
                return _globalVo._youWon7FreeGames;

            case 12:
                return _globalVo._youWon12FreeGames;

            case 50:
                return _globalVo._youWon50FreeGames;
        }

        Debug.LogError("StaticFreeSpinsStartScreen.GetFreeGameTotalSound: No sound file for " + freeGames + " free games!");
        return null;
    }

    public override void Hide()
    {
        base.Hide();

#if UNITY_EDITOR
        ZENLANIX.Debug.Log(this.GetType().Name + " Hide");
#endif

        gameObject.SetActive(false);

        _shown = false;

        if (_autoDestroy && gameObject != null)
        {
            Destroy(gameObject);
        }
        SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(_freeGames);
    }
}
