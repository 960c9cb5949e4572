/*
 * Maps each AudioSource on this object or its children by its game object's name; PlaySound plays
 * one by name and ignores unknown names.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundLibrary : MonoBehaviour {
    Dictionary<string, AudioSource> audioTable;
    // Use this for initialization
    public void Awake()
    {
        audioTable = new Dictionary<string, AudioSource>();
        AudioSource[] childaudios = gameObject.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource audios in childaudios)
        {
            // Dictionary.Add throws on a second source with the same name.
            audioTable.Add(audios.gameObject.name, audios);
        }
    }

    public void PlaySound(string name)
    {
        if (audioTable.ContainsKey(name))
        {
            audioTable[name].Play();
        }
    }
    public void PlaySoundWithIncreasingPitch(string name)
    {
        if (audioTable.ContainsKey(name))
        {
            // Pitch rises by 0.05 on each call and wraps to 0.8 once it goes above 1.2.
            audioTable[name].pitch += 0.05f;
            if (audioTable[name].pitch > 1.2f)
            {
                audioTable[name].pitch = 0.8f;
            }
            audioTable[name].Play();
        }
    }
}
