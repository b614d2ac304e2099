/*
 * Plays a movie texture on this object's mesh, with the movie's audio routed through the required
 * AudioSource. Update checks every frame: once the movie stops, is missing, or the left mouse
 * button is pressed, it enables the follow-up object, calls afterMovieStuff on the start screen,
 * stops playback and deactivates itself, so this runs once.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]

public class IntroMoviePlayer : MonoBehaviour
{
    public MovieTexture movie;
    AudioSource audio;
    public GameObject objectToEnableAfterMovieCompletion;
    public StartScreen startScreenAfterMovieCompletion;

    void Start()
    {

        //glitch fixed from aspect ratio change
        float screenAspect = 1.0f * Screen.width / Screen.height;
        float MovieAspect = 16.0f / 9.0f; 
        // Example: a 16:10 screen gives 1.6 / 1.778 ≈ 0.9, shrinking the scale by about 10%; a
        // 16:9 screen leaves it unchanged.
        transform.localScale = transform.localScale * screenAspect / MovieAspect;


        if (movie != null)
        {
            GetComponent<MeshRenderer>().sharedMaterial.mainTexture = movie;
            audio = GetComponent<AudioSource>();
            if (audio != null)
            {
                audio.clip = movie.audioClip;
            }
            movie.Play();
        }
    }

    void Update()
    {
        // With no movie assigned this is true on the first frame, so the intro is skipped at once.
        if ((movie == null || !movie.isPlaying) || Input.GetMouseButtonDown(0))
        {
            //end of the movie
            if (objectToEnableAfterMovieCompletion != null)
            {
                objectToEnableAfterMovieCompletion.SetActive(true);
            }

            if (startScreenAfterMovieCompletion != null)
            {
                startScreenAfterMovieCompletion.afterMovieStuff();
            }

            if (audio != null)
            {
                audio.Stop();
            }
            if (movie != null)
            {
                movie.Stop();
            }

            gameObject.SetActive(false);
        }
    }
}
