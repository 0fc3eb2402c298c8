using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Plays every track once in random order before any repeats, and tries to avoid the last track of
/// one cycle opening the next.
/// </summary>
public class MusicManager : MonoBehaviour
{
    [Header("Unity Setup")]
    public AudioMixerGroup music;
    public AudioSource[] tracks;
    public bool[] tracksPlayed;
    private int currentTrack;

    // Stores available songs and looked for the last played track
    public List<int> availableSongs = new List<int>();
    private int lastTrackPlayed = -1;

    private void Start()
    {
        StartPlaying();
    }

    public void StopMusic()
    {
        // Setting -80 dB on the exposed mixer parameter effectively silences the music; it does
        // not stop the playlist.
        music.audioMixer.SetFloat("MUSICVOLUME", -80);
    }

    public void StartPlaying()
    {
        for(int i = 0; i < tracksPlayed.Length; i++)
        {
            tracksPlayed[i] = false; // Cehcks if any track is played to make sure all 
                                 // track were played then shuffles the playlist
        }

        availableSongs = new List<int>(); // Makes sure the music was properly restarted

        for(int i = 0; i < tracks.Length; i++)
        {
            availableSongs.Add(i); // Adds all the tracks for available
        }

        ShuffleMusic();
    }
   
    public void ShuffleMusic() // Plays the music at random
    {
        // Checks if there are available songs and if not, starts over
        if (availableSongs.Count == 0)
        {
            // The playlist is exhausted, so it is rebuilt and a new cycle starts.
            StartPlaying();
            return;
        }
 
        int randomIndex = availableSongs[Random.Range(0, availableSongs.Count)]; // Picks a ramdom number for the songs

        if (availableSongs.Count == tracks.Length)
        {
            // Doesnt allow the last track played to be played in the first time
            if (randomIndex == lastTrackPlayed && tracks.Length > 1)
            {
                // Re-picks by recursion until the choice differs from lastTrackPlayed; this only
                // ends because there is more than one track.
                ShuffleMusic();
                return;
            }

            if (!tracksPlayed[randomIndex])
            {
                if (availableSongs.Count == 1)
                {
                    // The final pick of a cycle is remembered so the next cycle can avoid opening
                    // with it.
                    lastTrackPlayed = randomIndex;
                }

                availableSongs.RemoveAll(item => item == randomIndex);
                
                tracks[randomIndex].Play(); // Plays a random track
                tracksPlayed[randomIndex] = true;
                currentTrack = randomIndex;

                StartCoroutine(WaitForNextTrack());
            }
        }
        else
        {
            if (!tracksPlayed[randomIndex]) // Doesnt repeat tracks in the same shuffle until all tracks were played first
            {
                if(availableSongs.Count == 1)
                {
                    lastTrackPlayed = randomIndex;
                }

                availableSongs.RemoveAll(item => item == randomIndex);

                tracks[randomIndex].Play(); // Plays a random track
                tracksPlayed[randomIndex] = true;
                currentTrack = randomIndex;

                StartCoroutine(WaitForNextTrack());
            }
            else
            {
                // Restarts the whole list to make sure the last track being played is allowed

                StartPlaying();
            }
        }

        


    }

    IEnumerator WaitForNextTrack() // Waits for the end of the audio to start over
    {
        // The 0.25 s gap happens after the clip ends. A track that is paused or stopped externally
        // also counts as finished.
        yield return new WaitUntil(() => tracks[currentTrack].isPlaying == false);

        yield return new WaitForSeconds(0.25f);
        ShuffleMusic();


    }
}
