/*
 * Every frame, enables this object's audio listener while the active scene is named Menu and
 * disables it in any other scene.
 */
using UnityEngine;

public class MenuAudioListener : MonoBehaviour
{
    AudioListener audioListener;

    void Start()
    {
        audioListener = GetComponent<AudioListener>();
    }

    void Update()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Menu")
        {
            audioListener.enabled = true;
        }
        else
        {
            audioListener.enabled = false;
        }
    }
}
