using UnityEngine;

/// <summary>
/// Plays a note by its code (instrument * 1000 + tile) from the clip Resources/Sound/code.
/// </summary>
public class CSndManager : MonoBehaviour
{
    public static CSndManager instance;

    private AudioSource kAudio;

    void Awake()
    {
        instance = this;
        kAudio = GetComponent<AudioSource>();
    }

    public void PlaySound( int _code )
    {
        kAudio.PlayOneShot( Resources.Load<AudioClip>( "Sound/" + _code ) );
    }
}
