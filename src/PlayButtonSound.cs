/*
 * Keeps one button-sound player alive across scene loads and replaces it whenever the scene's mode
 * switches between menu and game. Awake compares this instance's isGame flag with the shared
 * isMenu flag. On a switch it destroys the previous survivor; otherwise a new object destroys
 * itself while a survivor remains. PlaySound restarts the AudioSource clip, and SetMute toggles
 * it.
 */
using UnityEngine;

public class PlayButtonSound : MonoBehaviour
{
    /// <summary>
    /// Transform of the surviving object; it is null until an Awake keeps one.
    /// </summary>
    public static Transform soundTransform;
    private static PlayButtonSound playButtonSound;
    public bool isGame;
    /// <summary>
    /// Shared by all instances and starts true, so the first menu-scene instance (isGame false) is
    /// kept without counting as a switch.
    /// </summary>
    public static bool isMenu = true;

    public AudioSource Sound;

    /// <summary>
    /// Searches the scene when nothing is cached or the cached object was destroyed; if none exists
    /// it logs an error and returns null.
    /// </summary>
    public static PlayButtonSound Instance()
    {
        if (!playButtonSound)
        {
            playButtonSound = FindObjectOfType(typeof(PlayButtonSound)) as PlayButtonSound;

            if (!playButtonSound)
            {
                Debug.LogError("Ошибка класс скрипта PlayButtonSound не найден в сцене " + Application.loadedLevelName + "!");
            }
        }

        return playButtonSound;
    }

    void Awake()
    {
        if (isGame && isMenu)
        {
            if (soundTransform != null)
            {
                Destroy(soundTransform.gameObject);
            }
            soundTransform = null;

            isMenu = false;
        }
        else if (!isGame && !isMenu)
        {
            if (soundTransform != null)
            {
                Destroy(soundTransform.gameObject);
            }
            soundTransform = null;

            isMenu = true;
        }

        if (soundTransform != null)
        {
            Destroy(gameObject);
        }
        else
        {
            // Kept alive across loads and recorded as the single survivor for later Awake calls
            // and for Instance(), which would otherwise return the replaced one until it is gone.
            DontDestroyOnLoad(this);
            soundTransform = transform;
            playButtonSound = this;
        }
    }

    public void SetMute(bool b)
    {
        if (Sound)
        {
            Sound.mute = b;
        }
    }

    public void PlaySound()
    {
        if (Sound)
        {
            if (Sound.isPlaying)
            {
                // Stopping first makes every call restart the clip from its beginning.
                Sound.Stop();
            }
            Sound.Play();
        }
    }
}
