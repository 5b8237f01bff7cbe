// Unity's part, done by the example: the phone scene and its prefabs laid out in code as the scene file
// would hold them, every [SerializeField] field set as Unity's loader does, buttons wired as in the
// inspector, the player's clicks and the screen printed as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PhoneScene
{
    public readonly Transform canvas, statusBar, messages, answers;
    public readonly RectTransform feed;
    public readonly CanvasGroup home, whatsapp, instagram, ebook;
    public readonly RectTransform chat, sendBar, replyPanel;
    public readonly ScrollRect scroll;
    public readonly TextMeshProUGUI hour, state, preview;
    public readonly Image avatar, fade;
    /// <summary>
    /// Handed to GameController as its placeholderAvatar field.
    /// </summary>
    public readonly Sprite placeholderAvatar = new Sprite { name = "sin foto" };
    /// <summary>
    /// One blank sprite per distinct picture name, in order of first appearance. The name is the
    /// text before the last ".png" on a line, after any leading blanks, "*" or "-". For example, "*
    /// playa.png" gives "playa".
    /// </summary>
    public readonly List<Sprite> sprites;
    /// <summary>
    /// Two fixed days of posts for InstagramController, wired at the end of the constructor.
    /// </summary>
    public readonly List<DayInstagramData> days;

    public PhoneScene(string story)
    {
        // Loading scene 0 first destroys every root object not kept by DontDestroyOnLoad, so the
        // scene is built from empty. It also sets the build index to 0, which Program compares
        // against 1 to tell when the story has ended.
        SceneManager.LoadScene(0);
        var game = new GameObject("Game");
        // AddComponent runs each controller's Awake at once, before Wire below fills its fields.
        // Start only comes with the first frame, by which time every field is set.
        GameController gameController = game.AddComponent<GameController>();
        UIController ui = game.AddComponent<UIController>();
        InstagramController instagramController = game.AddComponent<InstagramController>();

        canvas = new GameObject("Canvas").transform;
        statusBar = Add<RectTransform>(canvas, "StatusBar");
        hour = Add<TextMeshProUGUI>(statusBar, "Hour");

        home = Add<CanvasGroup>(canvas, "HomeScreen");
        // Each listener is bound to this UIController now; Click later finds the button only by
        // its object name.
        Button(home.transform, "WhatsApp", ui.OnButtonWhatsapp);
        Button(home.transform, "Instagram", ui.OnInstagramButton);
        Button(home.transform, "Ebook", ui.OnEbookButton);

        // A hidden screen has alpha 0 and takes no input, so Screen leaves it out and Click cannot
        // reach its buttons until its CanvasGroup is changed.
        whatsapp = Hidden("WhatsAppScreen");
        Transform contact = Add<RectTransform>(whatsapp.transform, "Contact");
        avatar = Add<Image>(contact, "Avatar");
        avatar.sprite = new Sprite { name = "lucia" };
        Add<TextMeshProUGUI>(contact, "Name").text = "Lucía";
        state = Add<TextMeshProUGUI>(contact, "State");
        chat = Add<RectTransform>(whatsapp.transform, "Chat");
        scroll = Add<ScrollRect>(chat, "Messages");
        messages = scroll.transform;
        sendBar = Add<RectTransform>(whatsapp.transform, "SendBar");
        // Preview is a child of the Write button, so Screen prints its text indented under
        // [Write].
        preview = Add<TextMeshProUGUI>(Button(sendBar, "Write", ui.WriteSomethingOnClick).transform, "Preview");
        replyPanel = Add<RectTransform>(whatsapp.transform, "ReplyPanel");
        replyPanel.sizeDelta = new Vector2(1080, 500);
        replyPanel.anchoredPosition = new Vector2(0, -500);
        answers = Add<RectTransform>(replyPanel, "Answers");
        Button(replyPanel, "Send", ui.OnSendClick);

        instagram = Hidden("InstagramScreen");
        feed = Add<RectTransform>(instagram.transform, "Feed");
        ebook = Hidden("EbookScreen");

        Transform navigation = Add<RectTransform>(canvas, "NavBar");
        Button(navigation, "Back", ui.OnBackButton);
        Button(navigation, "Home", ui.OnHomeButton);
        fade = Add<Image>(canvas, "Fade");
        // A fade colour of black with alpha 0, so the image starts fully transparent.
        fade.color = new Color(0, 0, 0, 0);

        // Prefabs hang under their own root, not under the canvas, so Walk(canvas) never reaches
        // them and neither Click nor Screen sees them.
        Transform prefabs = new GameObject("Prefabs").transform;
        // Each name must match a non-public instance field of UIController exactly; GetField gives
        // null for a wrong name, and SetValue then throws. Messages and feed are each given to two
        // fields.
        Wire(ui, "fadeImage", fade, "avatarImage", avatar, "homeCg", home, "whatsappCg", whatsapp,
            "instagramCg", instagram, "ebookCg", ebook, "messagePreview", preview, "stateText", state, "hourText", hour,
            "messageYouPrefab", Prefab<TextMeshProUGUI>(prefabs, "MessageYou", "Body", "Date"), "messageOtherPrefab", Prefab<TextMeshProUGUI>(prefabs, "MessageOther", "Body", "Date"),
            "messagesYouImagePrefab", Prefab<Image>(prefabs, "PictureYou", "Send"), "messageOtherPrefabImage", Prefab<Image>(prefabs, "PictureOther", "Send"),
            "answerPrefab", AnswerPrefab(prefabs), "photoPrefab", PostPrefab(prefabs), "messageCallPrefab", Prefab<TextMeshProUGUI>(prefabs, "MissedCall", "Body"),
            "parentMessages", messages, "parentAnswers", answers, "parentImages", feed, "messagesContent", messages,
            "messagesPanel", chat, "messagesSendPanel", sendBar, "messagesSendBigPanel", replyPanel, "imagesContent", feed);

        // A blank placeholder sprite for every picture the story names.
        sprites = Regex.Matches(story, @"^[\s*-]*(.+)\.png", RegexOptions.Multiline).Select(match => match.Groups[1].Value)
            .Distinct().Select(name => new Sprite { name = name }).ToList();
        AudioSource notification = Add<AudioSource>(game.transform, "Notification");
        // The whole story text goes in as a TextAsset; the notification AudioSource prints a line
        // when played.
        Wire(gameController, "sprites", sprites, "inkStoryAsset", new TextAsset(story), "notificationSound", notification, "placeholderAvatar", placeholderAvatar);

        days = new List<DayInstagramData>
        {
            Day("Día 1", Post("marta_viajes", "Primer día en la ciudad", "128 Me gusta"), Post("lucia.dibuja", "Boceto de la playa", "54 Me gusta")),
            Day("Día 2", Post("pablo_run", "10 km antes de desayunar", "77 Me gusta"), Post("lucia.dibuja", "Hoy nadie me contesta", "12 Me gusta"))
        };
        // The user-name list is wired alongside the two days.
        Wire(instagramController, "daysData", days, "userNamesTL", new List<string> { "marta_viajes", "lucia.dibuja", "pablo_run" });
    }

    // Clicks the n-th button whose name starts with the given one, where every CanvasGroup above it takes input.
    public bool Click(string name, int n = 1)
    {
        // Walk visits depth-first, parent before children, so n counts buttons in that order. The
        // prefix match ignores case, so "answer 2" takes the second reachable button whose name
        // begins "Answer", such as an instantiated "Answer(Clone)".
        Button button = Walk(canvas).Select(t => t.GetComponent<Button>())
            .Where(b => b != null && b.name.StartsWith(name, StringComparison.OrdinalIgnoreCase) && Reachable(b.transform))
            .Skip(n - 1).FirstOrDefault();
        // Listeners run synchronously and no frame is run here; Program runs the frames afterwards
        // through RunAndShow.
        button?.onClick.Invoke();
        return button != null;
    }

    // The status bar and each screen whose alpha is above 0: every object with its text or sprite, indented
    // by depth, a button's name in brackets; objects with an empty text are left out.
    public string Screen()
    {
        var text = new StringBuilder();
        // The status bar always comes first, then the four screens in fixed order. A screen
        // mid-fade with alpha between 0 and 1 is printed too.
        foreach (Transform root in new[] { home, whatsapp, instagram, ebook }.Where(cg => cg.alpha > 0).Select(cg => cg.transform).Prepend(statusBar))
        {
            text.AppendLine("== " + root.name);
            foreach (Transform t in Walk(root).Skip(1))
            {
                // The label is null when there is no text component or no text, and such objects
                // are still printed by name and sprite. Only text that trims to "" drops the line.
                string label = t.GetComponent<TextMeshProUGUI>()?.text?.Trim();
                Sprite sprite = t.GetComponent<Image>()?.sprite;
                if (label != "")
                {
                    // Indent is two spaces per level below the root: Contact under WhatsAppScreen
                    // gets 2, and its Avatar gets 4 plus " <lucia.png>".
                    text.Append(new string(' ', Depth(t, root) * 2)).Append(t.GetComponent<Button>() != null ? "[" + t.name + "]" : t.name)
                        .AppendLine((label != null ? ": " + label : "") + (sprite != null ? " <" + sprite.name + ".png>" : ""));
                }
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Pre-order over the whole subtree, with the root first.
    /// </summary>
    static IEnumerable<Transform> Walk(Transform t) => Enumerable.Range(0, t.childCount).SelectMany(i => Walk(t.GetChild(i))).Prepend(t);

    /// <summary>
    /// The object must be the root or lie below it; otherwise the climb reaches a null parent and
    /// throws.
    /// </summary>
    static int Depth(Transform t, Transform root) => t == root ? 0 : 1 + Depth(t.parent, root);

    /// <summary>
    /// Climbs from the object itself to the top. Any CanvasGroup on the way with interactable or
    /// blocksRaycasts false makes it unreachable, and reaching null ends the climb as reachable.
    /// </summary>
    static bool Reachable(Transform t) =>
        t == null || (t.GetComponent<CanvasGroup>() is not CanvasGroup group || group.interactable && group.blocksRaycasts) && Reachable(t.parent);

    static T Add<T>(Transform parent, string name) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        // Every new object already carries a RectTransform, so Add<RectTransform> returns that one
        // instead of adding a second.
        return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
    }

    CanvasGroup Hidden(string name)
    {
        CanvasGroup group = Add<CanvasGroup>(canvas, name);
        group.alpha = 0;
        group.interactable = group.blocksRaycasts = false;
        return group;
    }

    static Button Button(Transform parent, string name, Action click)
    {
        Button button = Add<Button>(parent, name);
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// Arguments come in name and value pairs, and only non-public instance fields are looked up.
    /// An odd count runs past the end of the array.
    /// </summary>
    static void Wire(object target, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, fieldsAndValues[i + 1]);
        }
    }

    // A prefab root with one child of type T for each name.
    static GameObject Prefab<T>(Transform prefabs, string name, params string[] children) where T : Component
    {
        RectTransform root = Add<RectTransform>(prefabs, name);
        root.sizeDelta = new Vector2(700, 100);
        foreach (string child in children)
        {
            Add<T>(root, child);
        }
        return root.gameObject;
    }

    static GameObject AnswerPrefab(Transform prefabs)
    {
        // A Button root that carries an Answer component, with a Label text child.
        Button answer = Add<Button>(prefabs, "Answer");
        answer.gameObject.AddComponent<Answer>();
        Add<TextMeshProUGUI>(answer.transform, "Label");
        return answer.gameObject;
    }

    static GameObject PostPrefab(Transform prefabs)
    {
        // The InstagramPhoto component sits on the root, with six named children for images and
        // texts.
        Transform post = Add<InstagramPhoto>(prefabs, "Post").transform;
        Add<Image>(post, "avatar");
        Add<TextMeshProUGUI>(post, "userName");
        Add<Image>(post, "main");
        Add<TextMeshProUGUI>(post, "downUser");
        Add<TextMeshProUGUI>(post, "comment");
        Add<TextMeshProUGUI>(post, "like");
        return post.gameObject;
    }

    static DayInstagramData Day(string day, params InstagramPhotoData[] photos)
    {
        DayInstagramData data = ScriptableObject.CreateInstance<DayInstagramData>();
        data.day = day;
        data.photos = photos.ToList();
        return data;
    }

    static InstagramPhotoData Post(string userName, string commentText, string likeText)
    {
        InstagramPhotoData data = ScriptableObject.CreateInstance<InstagramPhotoData>();
        data.userName = userName;
        data.commentText = commentText;
        data.likeText = likeText;
        data.avatar = new Sprite { name = userName };
        // The image name is the comment lowercased with spaces turned to underscores, so "Boceto
        // de la playa" prints as <boceto_de_la_playa.png>.
        data.image = new Sprite { name = commentText.ToLowerInvariant().Replace(' ', '_') };
        return data;
    }
}
