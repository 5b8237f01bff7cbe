/*
 * Fills one feed post's widgets from a post asset. Each text and image is found by searching the
 * post's child hierarchy for a name pattern.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class InstagramPhoto : MonoBehaviour
{
    InstagramPhotoData photoData;
    public void InitializePhoto(InstagramPhotoData data)
    {
        photoData = data;

        // Each lookup is a case-insensitive regex, so it takes the first descendant, in
        // depth-first order, whose name contains the pattern.
        Image avatarImage = transform.RecursiveFindChildByRegex("avatar").GetComponent<Image>();
        TextMeshProUGUI userName = transform.RecursiveFindChildByRegex("userName").GetComponent<TextMeshProUGUI>();
        Image mainImage = transform.RecursiveFindChildByRegex("main").GetComponent<Image>();
        TextMeshProUGUI userNameDown = transform.RecursiveFindChildByRegex("downUser").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI commentText = transform.RecursiveFindChildByRegex("comment").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI likeText = transform.RecursiveFindChildByRegex("like").GetComponent<TextMeshProUGUI>();

        avatarImage.sprite = data.avatar;
        userName.text = data.userName;
        // The same user name is shown both in the header and under the picture.
        userNameDown.text = data.userName;
        mainImage.sprite = data.image;
        commentText.text = data.commentText;
        likeText.text = data.likeText;
    }
}
