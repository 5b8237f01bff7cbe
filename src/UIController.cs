/*
 * Runs a phone-style interface. It switches between four screens by fading their CanvasGroups,
 * builds chat bubbles, answer buttons and photo cards from prefabs, and slides a reply panel in
 * and out. Each added item grows its scroll content by a fixed or estimated height, because those
 * heights are set by hand. Text bubbles expect the message string to end in a five-character time
 * stamp, which also updates the clock text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIController : Singleton<UIController>
{
    [SerializeField]
    private Image fadeImage;
    
    [SerializeField]
    private Image avatarImage;

    [SerializeField]
    private CanvasGroup homeCg;

    [SerializeField]
    private CanvasGroup whatsappCg;

    [SerializeField]
    private CanvasGroup instagramCg;

    [SerializeField]
    private CanvasGroup ebookCg;

    [SerializeField]
    private TextMeshProUGUI messagePreview;

    [SerializeField]
    private TextMeshProUGUI stateText;

    [SerializeField]
    private TextMeshProUGUI hourText;

    [SerializeField]
    private GameObject messageYouPrefab;

    [SerializeField]
    private GameObject messageOtherPrefab;

    [SerializeField]
    private GameObject messagesYouImagePrefab;

    [SerializeField]
    private GameObject messageOtherPrefabImage;

    [SerializeField]
    private GameObject answerPrefab;

    [SerializeField]
    private GameObject photoPrefab;

    [SerializeField]
    private GameObject messageCallPrefab;

    [SerializeField]
    private Transform parentMessages;

    [SerializeField]
    private Transform parentAnswers;

    [SerializeField]
    private Transform parentImages;

    [SerializeField]
    private RectTransform messagesContent;

    [SerializeField]
    private RectTransform messagesPanel;

    [SerializeField]
    private RectTransform messagesSendPanel;

    [SerializeField]
    private RectTransform messagesSendBigPanel;

    [SerializeField]
    private RectTransform imagesContent;

    [SerializeField]
    private float timeFadeBetweenApps = 0.5f;

    [SerializeField]
    private float moveTimeUI = 0.7f;

    /// <summary>
    /// Duration of each leg of FadeOutAndIn, which lasts 2.5 times this value in total: fade to
    /// opaque, hold, then clear in half the time. At the default 1.2 that is 1.2 + 1.2 + 0.6 = 3.0
    /// seconds.
    /// </summary>
    [SerializeField]
    private float fadeTime = 1.2f;

    public float FadeTime => fadeTime;

    /// <summary>
    /// Taken from messagesContent in Start. WriteSomethingOnClick and OnBackButton switch its
    /// movement type between Unrestricted and Elastic.
    /// </summary>
    ScrollRect scroll;

    void Start()
    {
        scroll = messagesContent.GetComponent<ScrollRect>();
    }

    public void SetStateText(string text)
    {
        stateText.text = text;
    }

    public void SetHourText(string text)
    {
        hourText.text = text;
    }

    /// <summary>
    /// Sends the view home first, then darkens the screen over it. Assigning onComplete replaces
    /// any callback the tween already had.
    /// </summary>
    public void FadeOutAndIn() 
    {
        OnHomeButton();

        fadeImage.DOFade(1, fadeTime).onComplete = () =>
        {
            DOVirtual.DelayedCall(fadeTime, () => {
                fadeImage.DOFade(0, fadeTime * 0.5f);
            });
        };
        
    }

    public void ChangeAvatarImage(Sprite sprite) {
        avatarImage.sprite = sprite;
    }

    /// <summary>
    /// The text must end with a five-character time, optionally followed by one newline, and must
    /// be at least that long. For "Hi 09:15\n" (length 9), i becomes 6, so the body is "Hi " and
    /// the date is Substring(3, 5), "09:15".
    /// </summary>
    public void InstantiateMessageOther(string text)
    {
        GameObject message = Instantiate(messageOtherPrefab, parentMessages);

        var messageContent = message.transform.RecursiveFindChildByRegex("Body").GetComponent<TextMeshProUGUI>();
        int i = 5;
        if (text[text.Length - 1] == '\n')
            i++;
        messageContent.text = text.Substring(0, text.Length - i);

        TextMeshProUGUI messageDate = message.transform.RecursiveFindChildByRegex("Date").GetComponent<TextMeshProUGUI>();
        messageDate.text = text.Substring(text.Length - i, 5);
        // The status-bar clock follows the time of the latest text bubble.
        SetHourText(messageDate.text);

        // Height estimate: 100 for one line plus 56 for every full 44 characters. A 100-character
        // text gives 100/44 = 2, so 212, and the content grows by 212 + 33 = 245.
        int sizeDelta = 100 + 56 * (text.Length / 44);
        message.GetComponent<RectTransform>().sizeDelta = new Vector2(message.GetComponent<RectTransform>().sizeDelta.x, sizeDelta);
        messagesContent.sizeDelta = new Vector2(messagesContent.sizeDelta.x, messagesContent.sizeDelta.y + sizeDelta + 33);
    }

    public void InstantiateLostCallMessage(string text)
    {
        GameObject message = Instantiate(messageCallPrefab, parentMessages);

        var messageContent = message.transform.RecursiveFindChildByRegex("Body").GetComponent<TextMeshProUGUI>();
        messageContent.text = text;

        // Missed-call rows are not parsed for a time, and they add a fixed 135 to the content
        // height.
        messagesContent.sizeDelta = new Vector2(messagesContent.sizeDelta.x, messagesContent.sizeDelta.y + 135);
    }

    /// <summary>
    /// Same parsing and sizing as InstantiateMessageOther(string), but it uses the prefab for the
    /// player's side.
    /// </summary>
    public void InstantiateMessageYou(string text)
    {
        GameObject message = Instantiate(messageYouPrefab, parentMessages);

        var messageContent = message.transform.RecursiveFindChildByRegex("Body").GetComponent<TextMeshProUGUI>();
        int i = 5;
        if (text[text.Length - 1] == '\n')
            i++;
        messageContent.text = text.Substring(0, text.Length - i);
        
        TextMeshProUGUI messageDate = message.transform.RecursiveFindChildByRegex("Date").GetComponent<TextMeshProUGUI>();
        messageDate.text = text.Substring(text.Length - i, 5);
        SetHourText(messageDate.text);
        
        var sizeDelta = 100 + 56 * (text.Length / 44);
        message.GetComponent<RectTransform>().sizeDelta = new Vector2(message.GetComponent<RectTransform>().sizeDelta.x, sizeDelta);
        messagesContent.sizeDelta = new Vector2(messagesContent.sizeDelta.x, messagesContent.sizeDelta.y + sizeDelta + 33);
    }

    /// <summary>
    /// The sprite goes into the first Image found under the "Send" child. Image bubbles always add
    /// a fixed 520, whatever the sprite's size.
    /// </summary>
    public void InstantiateMessageOther(Sprite sprite)
    {
        GameObject message = Instantiate(messageOtherPrefabImage, parentMessages);

        var messageImage = message.transform.RecursiveFindChildByRegex("Send").GetComponentInChildren<Image>();
        messageImage.sprite = sprite;
        messagesContent.sizeDelta = new Vector2(messagesContent.sizeDelta.x, messagesContent.sizeDelta.y + 520);
    }

    public void InstantiateMessageYou(Sprite sprite)
    {
        GameObject message = Instantiate(messagesYouImagePrefab, parentMessages);
        var messageImage = message.transform.RecursiveFindChildByRegex("Send").GetComponentInChildren<Image>();
        messageImage.sprite = sprite;
        messagesContent.sizeDelta = new Vector2(messagesContent.sizeDelta.x, messagesContent.sizeDelta.y + 520);
    }

    /// <summary>
    /// Opens the reply panel. The big panel slides to y = 0, and the message list and send bar rise
    /// by its height so they stay visible above it.
    /// </summary>
    public void WriteSomethingOnClick()
    {
        scroll.movementType = ScrollRect.MovementType.Unrestricted;
        messagesSendBigPanel.DOAnchorPosY(0, moveTimeUI);
        messagesPanel.DOAnchorPosY(messagesSendBigPanel.sizeDelta.y, moveTimeUI);
        messagesSendPanel.DOAnchorPosY(messagesSendBigPanel.sizeDelta.y, moveTimeUI);
        
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same while this loop
    /// runs. Answers added in the same frame sit beside the old ones until then.
    /// </summary>
    public void CleanAnswers()
    {
        for (int i = 0; i < parentAnswers.childCount; i++)
        {
            Destroy(parentAnswers.GetChild(i).gameObject);
        }
    }

    public void SetMessagePreview(string text)
    {
        messagePreview.text = text;
    }

    /// <summary>
    /// GameController handles the chosen answer before the panel closes. The panel is normally open
    /// at this point, so OnBackButton slides it down rather than going home.
    /// </summary>
    public void OnSendClick()
    {
        GameController.Instance.Answer();
        OnBackButton();
    }

    /// <summary>
    /// The Answer component is looked up with GetComponentInChildren, so it may sit on a child of
    /// the prefab root.
    /// </summary>
    public void InstantiateAnswer(Ink.Runtime.Choice choice)
    {
        GameObject answer = Instantiate(answerPrefab, parentAnswers);

        Answer answerScript = answer.GetComponentInChildren<Answer>();
        answerScript.SetChoice(choice);
    }
    public void OnBackButton()
    {
        // The open panel rests at 0 and the closed one at -500, and -300 separates the two states.
        // A back press with the panel closed leaves the chat and shows the home screen.
        if(messagesSendBigPanel.anchoredPosition.y > -300)
        {
            // Restores the scroll behaviour that WriteSomethingOnClick switched off.
            scroll.movementType = ScrollRect.MovementType.Elastic;
            messagesSendBigPanel.DOAnchorPosY(-500, moveTimeUI);
            messagesPanel.DOAnchorPosY(0, moveTimeUI);
            messagesSendPanel.DOAnchorPosY(0, moveTimeUI);
        }
        else
        {
            OnHomeButton();
        }
       
    }

    /// <summary>
    /// Each screen button hides the other three and shows its own. A quick second press can start a
    /// new fade while the previous one is still running.
    /// </summary>
    public void OnButtonWhatsapp()
    {
        FadeHome();
        FadeInstagram();
        FadeEbook();
        ShowWhatsapp();
    }

    public void OnHomeButton()
    {
        FadeWhatsapp();
        FadeInstagram();
        FadeEbook();
        ShowHome();
    }

    public void OnEbookButton()
    {
        FadeHome();
        FadeWhatsapp();
        FadeInstagram();
        ShowEbook();
    }

    public void OnInstagramButton()
    {
        FadeHome();
        FadeWhatsapp();
        FadeEbook();
        ShowInstagram();
    }

    /// <summary>
    /// Replaces the whole photo list rather than appending to it. The content height restarts at 0
    /// and grows 1330 per photo, so three photos give 3990.
    /// </summary>
    public void InstantiateInstagramPhotos(List<InstagramPhotoData> data)
    {
        ClearInstagramImages();

        for (int i = 0; i < data.Count; i++)
        {
            GameObject image = Instantiate(photoPrefab, parentImages);
            var infoPhoto = image.GetComponent<InstagramPhoto>();
            infoPhoto.InitializePhoto(data[i]);
            imagesContent.sizeDelta = new Vector2(imagesContent.sizeDelta.x, imagesContent.sizeDelta.y + 1330);
        }
    }

    void ClearInstagramImages()
    {
        // The height is reset here, while the old cards are only removed at the end of the frame.
        imagesContent.sizeDelta = new Vector2(imagesContent.sizeDelta.x, 0);
        for (int i = 0; i < parentImages.childCount; i++)
        {
            Destroy(parentImages.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Input is turned off at once, so a screen stops taking clicks as soon as it starts fading
    /// out.
    /// </summary>
    void FadeInstagram()
    {
        instagramCg.DOFade(0, timeFadeBetweenApps);
        instagramCg.interactable = false;
        instagramCg.blocksRaycasts = false;
    }

    void ShowInstagram()
    {
        // Input is turned on only after the fade-in finishes, so clicks are ignored during the
        // transition.
        instagramCg.DOFade(1, timeFadeBetweenApps).onComplete = () =>
        {
            instagramCg.interactable = true;
            instagramCg.blocksRaycasts = true;
        };
    }

    void FadeHome()
    {
        homeCg.DOFade(0, timeFadeBetweenApps);
        homeCg.interactable = false;
        homeCg.blocksRaycasts = false;
    }

    void ShowHome()
    {
        homeCg.DOFade(1, timeFadeBetweenApps).onComplete = () =>
        {
            homeCg.interactable = true;
            homeCg.blocksRaycasts = true;
        };
    }

    void ShowEbook()
    {
        ebookCg.DOFade(1, timeFadeBetweenApps).onComplete = () =>
        {
            ebookCg.interactable = true;
            ebookCg.blocksRaycasts = true;
        };
    }

    void FadeEbook()
    {
        ebookCg.DOFade(0, timeFadeBetweenApps);
        ebookCg.interactable = false;
        ebookCg.blocksRaycasts = false;
    }

    void FadeWhatsapp()
    {
        whatsappCg.DOFade(0, timeFadeBetweenApps);
        whatsappCg.interactable = false;
        whatsappCg.blocksRaycasts = false;
    }
    void ShowWhatsapp()
    {
        whatsappCg.DOFade(1, timeFadeBetweenApps).onComplete = () =>
        {
            whatsappCg.interactable = true;
            whatsappCg.blocksRaycasts = true;
        };
    }
}
