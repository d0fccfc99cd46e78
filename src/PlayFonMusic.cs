/*
 * Keeps one background-music player alive across scene loads, using the same menu/game switch as
 * the button-sound player. A scene of the other mode destroys the old survivor, and otherwise
 * duplicates destroy themselves. The kept instance picks a random clip and starts it muted.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayFonMusic : MonoBehaviour
{
    public static Transform musicTransform;
    private static PlayFonMusic playFonMusic;
    public bool isGame;
    public static bool isMenu = true;

    public AudioSource Music;
    public List<AudioClip> Musics;

    public static PlayFonMusic Instance()
    {
        if (!playFonMusic)
        {
            playFonMusic = FindObjectOfType(typeof(PlayFonMusic)) as PlayFonMusic;

            if (!playFonMusic)
            {
                Debug.LogError("Ошибка класс скрипта PlayFonMusic не найден в сцене " + Application.loadedLevelName + "!");
            }
        }

        return playFonMusic;
    }

    void Awake()
    {
        if (isGame && isMenu)
        {
            if (musicTransform != null)
            {
                Destroy(musicTransform.gameObject);
            }
            musicTransform = null;

            isMenu = false;
        }
        else if (!isGame && !isMenu)
        {
            if (musicTransform != null)
            {
                Destroy(musicTransform.gameObject);
            }
            musicTransform = null;

            isMenu = true;
        }

        if (musicTransform != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(this);
            musicTransform = transform;
            playFonMusic = this;
            // Random.Range with ints excludes the upper bound, so r runs from 0 to Musics.Count -
            // 1; with an empty list the clip already on the source stays.
            if (Musics.Count > 0 && Music)
            {
                int r = Random.Range(0, Musics.Count);
                Music.clip = Musics[r];
            }
            // Playback starts muted and runs silently until SetMute(false) is called.
            SetMute(true);
            PlayMusic();
        }
    }

    public void SetMute(bool b)
    {
        if (Music)
        {
            Music.mute = b;
        }
    }

    public void PlayMusic()
    {
        if (Music)
        {
            Music.Play();
        }
    }
}
