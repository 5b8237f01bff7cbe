/*
 * Editor-created asset holding everything one feed post displays. InstagramPhoto copies these
 * values into the post's widgets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Instagram Photo__000", menuName = "Instagram/Post", order = 1)]
public class InstagramPhotoData : ScriptableObject
{
    public Sprite avatar;
    public Sprite image;
    public string userName;
    public string commentText;
    public string likeText;
}
