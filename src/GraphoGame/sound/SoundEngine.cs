/*
 * Holds the most recently awakened instance in Instance and plays the click clip once through an
 * AudioSource it adds to itself in Awake.
 */
using UnityEngine;

namespace GraphoGame.sound
{
    public class SoundEngine : MonoBehaviour
    {
        public static SoundEngine Instance { get; private set; }

        public AudioClip clickEffect;

        private AudioSource audioSource;

        private void Awake()
        {
            Instance = this;
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlayClickEffect()
        {
            audioSource.PlayOneShot(clickEffect);
        }
    }
}
