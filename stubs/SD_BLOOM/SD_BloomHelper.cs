// Stand-in for the SD BLOOM asset's SD_BloomHelper (the asset is not part of this project). There is no
// renderer: the bloom passes are Graphics.Blit calls on the given textures with the bloom material.
using System;
using System.Reflection;
using UnityEngine;

namespace SD_BLOOM
{
    /// <summary>
    /// Renders the bloom of a picture: a bright-pass of the source into the destination, then blur
    /// passes over it (one pair per quality step: Fastest 1 up to Reference 4).
    /// </summary>
    public class SD_BloomHelper
    {
        SD_BloomQuality _quality = SD_BloomQuality.Normal;
        float _threshold = 0.8f;
        float _intensity = 1.5f;
        float _softness = 0.5f;
        Material _material;

        /// <summary>
        /// Takes the quality, threshold, intensity and softness from the game's parameter object
        /// (SD_BloomHelperParams, which the game's own code declares, so its fields are read by name).
        /// </summary>
        public void SetParams(object bloomParams)
        {
            if (bloomParams == null)
            {
                return;
            }
            _quality = Read(bloomParams, "Quality", _quality);
            _threshold = Read(bloomParams, "BloomThreshold", _threshold);
            _intensity = Read(bloomParams, "BloomIntensity", _intensity);
            _softness = Read(bloomParams, "BloomSoftness", _softness);
        }

        static T Read<T>(object source, string fieldName, T fallback)
        {
            FieldInfo field = source.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
            return field != null && field.GetValue(source) is T value ? value : fallback;
        }

        /// <summary>Makes the bloom material (once) and gives it the current parameters.</summary>
        public void Init()
        {
            if (_material == null)
            {
                _material = new Material(Shader.Find("Hidden/SD_Bloom"));
                _material.hideFlags = HideFlags.HideAndDontSave;
            }
            _material.SetFloat("_BloomThreshold", _threshold);
            _material.SetFloat("_BloomIntensity", _intensity);
            _material.SetFloat("_BloomSoftness", _softness);
        }

        public void RenderBloomTexture(RenderTexture source, RenderTexture destination)
        {
            Init();
            Graphics.Blit(source, destination, _material, 0);

            int blurPasses = (int)_quality + 1;
            RenderTexture temp = RenderTexture.GetTemporary(destination.width, destination.height, destination.depth, destination.format);
            for (int i = 0; i < blurPasses; i++)
            {
                Graphics.Blit(destination, temp, _material, 1);
                Graphics.Blit(temp, destination, _material, 2);
            }
            RenderTexture.ReleaseTemporary(temp);
        }

        public void Dispose()
        {
            if (_material != null)
            {
                UnityEngine.Object.DestroyImmediate(_material);
                _material = null;
            }
        }
    }
}
