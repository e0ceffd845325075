/*
 * Pairs a shared technique asset with the video this particular player shows for it.
 */
using UnityEngine;
using UnityEngine.Video;

[System.Serializable]
public class PlayerSuperTechnique
{
    public SuperTechnique superTechnique;
    public VideoClip techniqueVideo;
}
