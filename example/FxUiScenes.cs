// The host's part for the machines' effects (J24, fx2): a theme's cabinet carries a marquee of bulbs
// (MagicBulbs) and a pulsing logo (SineTransformScale); the machine's spin button has a glow that plays
// on each tap (CustomUIAnimation, wired in the button's On Click as the prefab's inspector lists it); the
// SMB theme dresses its Mid7 and Mid6 symbols in the skins its SymbolAnimationSkinOverrides names
// (SMBCustomSymbolAnimationSkin on the symbols' art: one art with a group per monkey). Art is blank.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class FxUiScenes
    {
        /// <summary>The cabinet of every theme; the skinned symbols of SMB.</summary>
        public static void Theme(GameObject go, string id)
        {
            MagicBulbs bulbs = Child(go, "Marquee").AddComponent<MagicBulbs>();
            for (int i = 0; i < 8; i++) Child(bulbs.gameObject, "Bulb" + i).AddComponent<MeshRenderer>();
            bulbs._BulbFX = MagicBulbs.BulbFX.Sequential;
            bulbs._AnimateBulbs = bulbs._Update = true;
            bulbs._FXUpdateTime = 0.1f;
            bulbs._SpeedNextBulb = 0.25;
            bulbs._SpeedGradientColor = bulbs._SpeedCurveAlpha = 0.5;
            bulbs.gradient = new Gradient();
            bulbs.gradient.SetKeys(new[] { new GradientColorKey(new Color(1f, 0.9f, 0f), 0f), new GradientColorKey(Color.white, 1f) }, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });

            SineTransformScale pulse = Child(go, "Logo").AddComponent<SineTransformScale>();
            pulse._transform = pulse.transform;
            pulse._minValue = 0.9f;
            pulse._maxValue = 1.1f;
            pulse._timeScale = 2f;

            if (id == "SMB") Skins(go);
            if (id == "SMBFruit") FxBar(go, go.GetComponentInChildren<FillBar>(true));
        }

        /// <summary>
        /// The fruit bar's effect bar: a glowing outline over the fill that grows with it, its right end and the
        /// stars along it; the bar's icon outlined around its sprite at full intensity. The effect bar wakes before
        /// the bar's view sets its first value (first in the theme, as the project's script order puts it).
        /// </summary>
        static void FxBar(GameObject theme, FillBar fill)
        {
            GameObject go = Ui("FxBar", theme.transform);
            go.transform.SetAsFirstSibling();
            go.SetActive(false);
            FxProgressBar bar = go.AddComponent<FxProgressBar>();
            bar._BarRightSide = Ui("RightSide", go.transform).transform;
            bar._BarFillStars = Ui("Stars", go.transform).transform;
            bar._RefBarImage = (RectTransform)Ui("Fill", go.transform, typeof(Image)).transform;
            bar._RefBarImage.sizeDelta = new Vector2(0f, 20f);
            bar._RefValue = Ui("Value", go.transform).transform;
            bar._SpriteOutlineMaskGameObject = Ui("Outline", go.transform, typeof(Image));
            bar._SpriteOutlineMaskGameObject.GetComponent<Image>().material = Outline(1.5f);
            bar._maxValue = 600f;
            bar._easeTime = 0.3f;
            fill._useFxProgressBar = true;
            fill._fxProgressBar = bar;
            go.SetActive(true);

            Image icon = Ui("Icon", fill.transform, typeof(Image)).GetComponent<Image>();
            icon.sprite = Sprite.Create(new Texture2D(256, 256), new Rect(64f, 64f, 64f, 128f), new Vector2(0.5f, 0.5f));
            icon.material = Outline(1f);
            icon.gameObject.AddComponent<SpriteOutliner2>();
            icon.gameObject.AddComponent<SpriteOutlineMask>()._SpriteOutlineMaskGameObject = icon.gameObject;
        }

        static Material Outline(float intensity)
        {
            Material material = new Material(Shader.Find("UI/SpriteOutline"));
            material.SetFloat("_OutlineIntensity", intensity);
            return material;
        }

        /// <summary>The spin button's glow, played by the button's tap.</summary>
        public static void Machine(Button spin)
        {
            CustomUIAnimation glow = Ui("Glow", spin.transform).AddComponent<CustomUIAnimation>();
            glow._static = Ui("Idle", glow.transform);
            glow._animated = Ui("Shine", glow.transform, typeof(ParticleSystem));
            glow._autoStop = glow._rewindOnPlay = true;
            glow._duration = 1f;
            OnClickPlays click = spin.gameObject.AddComponent<OnClickPlays>();
            click._button = spin;
            click._animation = glow;
        }

        static void Skins(GameObject go)
        {
            SymbolAnimationSkinOverrides skins = go.AddComponent<SymbolAnimationSkinOverrides>();
            skins._skins = new[]
            {
                new SymbolAnimationSkinOverrides.SkinSettings { _symbol = SymbolValue.Mid7, _name = "AiAi" },
                new SymbolAnimationSkinOverrides.SkinSettings { _symbol = SymbolValue.Mid6, _name = "MeeMee_Star" },
                new SymbolAnimationSkinOverrides.SkinSettings { _symbol = SymbolValue.Hi_Special1, _name = "Green" },
            };
            // The banana's still art in the skin's colour.
            SkinnedArtProvider banana = go.transform.Find("Symbols/Hi_Special1/Art").gameObject.AddComponent<SkinnedArtProvider>();
            banana._symbol = SymbolValue.Hi_Special1;
            banana._parts = new[] { Part("Yellow"), Part("Green") };
            foreach (SymbolValue value in new[] { SymbolValue.Mid7, SymbolValue.Mid6 })
            {
                Symbol symbol = go.transform.Find("Symbols/" + value).GetComponent<Symbol>();
                Object.DestroyImmediate(symbol._symbolStatic.gameObject);
                symbol._symbolStatic = null;
                GameObject art = Child(symbol.gameObject, "Art");
                symbol._symbolAnimation = art.AddComponent<SymbolAnimation>();
                SMBCustomSymbolAnimationSkin skin = art.AddComponent<SMBCustomSymbolAnimationSkin>();
                skin._animationGroups = new[] { Group(art, "AiAi"), Group(art, "MeeMee") };
            }
        }

        static SkinnedArtProvider.NamedColoredPart Part(string color)
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = "banana-" + color.ToLowerInvariant();
            return new SkinnedArtProvider.NamedColoredPart { _color = color, _sprite = sprite };
        }

        /// <summary>A monkey's art: still and animated, normal and star (hero).</summary>
        static SMBCustomSymbolAnimationSkin.AnimationsGroup Group(GameObject art, string name)
        {
            GameObject root = Child(art, name);
            root.SetActive(false);
            var group = new SMBCustomSymbolAnimationSkin.AnimationsGroup
            {
                _name = name,
                _root = root,
                _static = Child(root, "Still").AddComponent<SpriteRenderer>(),
                _animation = Child(root, "Animated"),
                _heroStatic = Child(root, "StarStill").AddComponent<SpriteRenderer>(),
                _heroAnimation = Child(root, "StarAnimated"),
                _specialAnimation = Child(root, "Special"),
            };
            foreach (Transform part in root.transform) part.gameObject.SetActive(false);
            return group;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }

    /// <summary>
    /// A button's On Click call to an animation's Play, as the prefab's inspector lists it (Unity
    /// serializes it with the prefab).
    /// </summary>
    public sealed class OnClickPlays : MonoBehaviour
    {
        public Button _button;
        public CustomUIAnimation _animation;

        void Awake()
        {
            _button.onClick.AddListener(_animation.Play);
        }
    }
}
