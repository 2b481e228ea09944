/*
 * Asset for one video tutorial: the inherited title and text plus an id and the video clip it
 * shows.
 */
using UnityEngine;
using UnityEngine.Video;

namespace ScriptableObjects
{
    [CreateAssetMenu(fileName = "VideoTutorialInfo", menuName = "ScriptableObjects/Text/VideoTutorialInfo", order = 3)]
    public class VideoTutorialInfo : TitleAndText
    {
        public int id;
        public VideoClip video;
    }
}
