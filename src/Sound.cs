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
            AudioClip obj = Resources.Load<AudioClip>("Sound/sound/" + name);
            if (obj == null)
            {
                return;
            }
            audio.Add(name, obj);
        }
        sound.audioClip = audio[name];
        sound.Play();
    }
}
