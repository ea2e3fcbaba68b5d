/*
 * Sets up the app on start and serves sprites by name. Start initialises DOTween, fixes the frame
 * rate at 60, goes full screen at the current resolution, keeps this object across scene loads,
 * and fills a static cache from the Adorn and Icon sprite folders in Resources. The setName
 * overloads look names up in that cache case-insensitively and assign the sprite to a
 * SpriteRenderer or a UI Image. Their max variants also shrink the result so its longer over-limit
 * side equals max. Lookups made before Start has filled the cache find nothing and only log a
 * warning.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace common
{
    /// <summary>
    /// Atlas.
    /// </summary>
    public class Atlas : BaseMonoBehaviour<Atlas>
    {
        private static Dictionary<string, Sprite> _spritesCache = new Dictionary<string, Sprite>();

        private void Start()
        {
            // DoTween
            DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
            // The second Init turns on recycling and verbose logging and reserves room for 200
            // tweeners and 10 sequences.
            DOTween.Init(true, true, LogBehaviour.Verbose).SetCapacity(200, 10);

            Application.targetFrameRate = 60;

            int width = Screen.currentResolution.width;
            int height = Screen.currentResolution.height;
            Screen.SetResolution(width, height, true);

            DontDestroyOnLoad(gameObject);

            _spritesCache.Clear();
            Sprite[] adorns = Resources.LoadAll<Sprite>("Atlas/Adorn");
            foreach (Sprite sprite in adorns)
            {
                // Keys are lowercased and have ".png" removed. The first sprite stored under a key
                // wins, and Adorn loads before Icon, so Adorn wins any name clash.
                string key = sprite.name.ToLower().Replace(".png", string.Empty);
                if (!_spritesCache.ContainsKey(key))
                {
                    _spritesCache.Add(key, sprite);
                }
            }

            Sprite[] icons = Resources.LoadAll<Sprite>("Atlas/Icon");
            foreach (Sprite sprite in icons)
            {
                string key = sprite.name.ToLower().Replace(".png", string.Empty);
                if (!_spritesCache.ContainsKey(key))
                {
                    _spritesCache.Add(key, sprite);
                }
            }
        }

        /// <summary>
        /// On a miss the renderer keeps its current sprite and only a warning is logged.
        /// </summary>
        public static void setName(SpriteRenderer sr, string name)
        {
            Sprite sprite;
            if (_spritesCache.TryGetValue(name.ToLower(), out sprite))
            {
                sr.sprite = sprite;
            }
            else
            {
                Debug.LogWarning("Cant get sprite " + name);
            }
        }

        // 最大个高度
        public static void setName(SpriteRenderer sr, string name, float max)
        {
            Sprite sprite;
            if (_spritesCache.TryGetValue(name.ToLower(), out sprite))
            {
                sr.sprite = sprite;

                // If neither side exceeds max, the scale is left as it was. Otherwise the uniform
                // scale is max/side·100, which sets a base of 100. Example: 200×100 with max 50
                // gives 50/200·100 = 25.
                float width = sprite.rect.width;
                float height = sprite.rect.height;
                bool tooWide = width > max;
                bool tooHigh = height > max;

                if (!tooWide && !tooHigh) return;

                int fitWidth = 0;
                if (tooWide && tooHigh)
                {
                    fitWidth = width > height ? 1 : 0;
                }
                else if (tooWide)
                {
                    fitWidth = 1;
                }

                float size = 100;
                if (fitWidth == 1)
                {
                    size = max / width * 100;
                }
                else
                {
                    size = max / height * 100;
                }

                sr.transform.localScale = new Vector3(size, size, 1);
            }
            else
            {
                Debug.LogWarning("Cant get sprite " + name);
            }
        }

        public static void setName(Image sr, string name)
        {
            Sprite sprite;
            if (_spritesCache.TryGetValue(name.ToLower(), out sprite))
            {
                sr.sprite = sprite;
            }
            else
            {
                Debug.LogWarning("Cant get sprite " + name);
            }
        }

        // 最大个高度
        public static void setName(Image sr, string name, float max)
        {
            Sprite sprite;
            if (_spritesCache.TryGetValue(name.ToLower(), out sprite))
            {
                sr.sprite = sprite;

                // A sprite that fits is shown at its pixel size.
                float width = sprite.rect.width;
                float height = sprite.rect.height;
                bool tooWide = width > max;
                bool tooHigh = height > max;

                if (!tooWide && !tooHigh)
                {
                    sr.rectTransform.sizeDelta = new Vector2(width, height);
                    return;
                }

                int fitWidth = 0;
                if (tooWide && tooHigh)
                {
                    fitWidth = width > height ? 1 : 0;
                }
                else if (tooWide)
                {
                    fitWidth = 1;
                }                

                // The larger over-limit side is set to max and the other side keeps the ratio.
                // Example: 200×100 with max 80 gives 80×40. A square sprite takes the height
                // branch, which also gives max×max.
                float w = 0;
                float h = 0;
                if (fitWidth == 1)
                {
                    w = max;
                    h = height * max / width;
                }
                else
                {
                    w = width * max / height;
                    h = max;
                }

                sr.rectTransform.sizeDelta = new Vector2(w, h);
            }
            else
            {
                Debug.LogWarning("Cant get sprite " + name);
            }
        }
    }
}
