/*
 * Loads the four textures and four audio clips of a letter from Resources folders named after the
 * lower-cased letter and keeps them in a per-letter cache, so every later request for that letter
 * gets the same LetterResource object. The callback runs synchronously, before GetLetterResource
 * returns.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A letter's four pictures (capital, lower case, icon, word) and four sounds.
/// </summary>
public class LetterResource
{
    public LetterData LetterData;
    public Texture2D CapitalSprite;
    public Texture2D LowerSprite;
    public Texture2D IconSprite;
    public Texture2D WordSprite;
    public AudioClip LetterAudioClip1;
    public AudioClip LetterAudioClip2;
    public AudioClip WordAudioClip1;
    public AudioClip WordAudioClip2;
}

/// <summary>
/// 字母资源缓存: each letter's pictures (uitexture/letter/&lt;letter&gt;/) and sounds
/// (sounds/letter/&lt;letter&gt;/) are loaded once and kept.
/// </summary>
public class LetterResourceCatch
{
    private static LetterResourceCatch _instance;

    private readonly Dictionary<ELETTER, LetterResource> _cache = new Dictionary<ELETTER, LetterResource>();

    public static LetterResourceCatch Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LetterResourceCatch();
            }
            return _instance;
        }
    }

    public void GetLetterResource(ELETTER letter, Callback<LetterResource> onLoaded)
    {
        LetterResource res;
        // A letter is loaded only on its first request. The entry is cached even when some assets
        // were missing, which leaves those fields null (Resources.Load returns null for an unknown
        // path), and they are not tried again.
        if (!_cache.TryGetValue(letter, out res))
        {
            // For a member named B the texture paths become uitexture/letter/b/capital, lower,
            // icon and word, and the sounds become sounds/letter/b/letter1, letter2, word1 and
            // word2.
            string texture = "uitexture/letter/" + letter.ToString().ToLower() + "/";
            string sound = "sounds/letter/" + letter.ToString().ToLower() + "/";
            res = new LetterResource()
            {
                LetterData = AllLetter.GetLetterData(letter),
                CapitalSprite = Resources.Load<Texture2D>(texture + "capital"),
                LowerSprite = Resources.Load<Texture2D>(texture + "lower"),
                IconSprite = Resources.Load<Texture2D>(texture + "icon"),
                WordSprite = Resources.Load<Texture2D>(texture + "word"),
                LetterAudioClip1 = Resources.Load<AudioClip>(sound + "letter1"),
                LetterAudioClip2 = Resources.Load<AudioClip>(sound + "letter2"),
                WordAudioClip1 = Resources.Load<AudioClip>(sound + "word1"),
                WordAudioClip2 = Resources.Load<AudioClip>(sound + "word2"),
            };
            _cache[letter] = res;
        }
        onLoaded(res);
    }
}
