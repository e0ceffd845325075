/*
 * Each parameterless public method opens one fixed external page, one per social channel, through
 * Application.OpenURL.
 */
using UnityEngine;


public class OpenLink : MonoBehaviour
{
    public void OpenTwitter()
    {
        Application.OpenURL("https://x.com/exampleplayer");
    }

    public void OpenTwitch()
    {
        Application.OpenURL("https://www.twitch.tv/exampleplayer");
    }

    public void OpenYouTube()
    {
        Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/");
    }
   
    public void OpenDiscord()
    {
        Application.OpenURL("https://discord.gg/EXAMPLE_INVITE");
    }
}
