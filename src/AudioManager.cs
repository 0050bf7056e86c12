using UnityEngine;

/// <summary>
/// Scene singleton that plays the clip mapped to a SoundID at a position.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [System.Serializable]
    public struct Sound
    {
        public SoundID id;
        public AudioClip clip;
    }

    [Header("Звуки")]
    [Tooltip("Какой клип звучит на каждый SoundID")]
    public Sound[] sounds;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void PlaySoundAtPosition(SoundID id, Vector3 position)
    {
        foreach (var sound in sounds)
        {
            // An id with no clip plays nothing.
            if (sound.id == id && sound.clip != null)
            {
                AudioSource.PlayClipAtPoint(sound.clip, position);
                return;
            }
        }
    }
}
