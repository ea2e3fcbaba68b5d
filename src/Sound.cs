/*
 * Plays named sound effects through one shared UIPlaySound, loading each clip from Resources once
 * and caching it; while isPause is set, calls do nothing, and a name with no clip is skipped and
 * retried on later calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sound
{
    private static Dictionary<string, AudioClip> audio = new Dictionary<string, AudioClip>();
    private static UIPlaySound sound = new UIPlaySound();
    public static bool isPause = false;
        
    public static void Play(string name)
    {
        if (isPause) { return; }
        if (!audio.ContainsKey(name))
        {
            AudioClip clip = Resources.Load<AudioClip>("Sound/sound/" + name);
            if (clip == null)
            {
                return;
            }
            audio.Add(name, clip);
        }
        sound.audioClip = audio[name];
        sound.Play();
    }
}
