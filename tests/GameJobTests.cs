/*
 * Drives the phone scene through scripted stories and simulated clicks, then checks the chat,
 * screens, sounds and scene loads that result. Each test builds a PhoneScene from a story string
 * of newline-separated lines. It then advances PlayerLoop frame by frame, or until idle, and reads
 * the results back through the scene's transforms and components. Play and Click pair each action
 * with RunUntilIdle so that assertions see the settled state. Chat flattens the message list into
 * one comparable string.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game's jobs on the example's scene, clicked as the example's input does.
public class GameJobTests
{
    /// <summary>
    /// Story shared by the reply tests. Lines starting with "* " are expected to become answer
    /// buttons with their time stripped. The indented "Bien" is expected to appear only after
    /// answer 1, and "Adiós" follows whichever answer is sent.
    /// </summary>
    const string Replies = "Hola20:58\n* Qué tal20:59\n    Bien20:59\n* foto.png21:00\n* Dejar en leído21:01\n-\nAdiós21:02\n* Vale21:03";

    /// <summary>
    /// Lets the loop run until idle before returning, so the first assertions see the story's
    /// settled state.
    /// </summary>
    static PhoneScene Play(string story)
    {
        var scene = new PhoneScene(story);
        PlayerLoop.RunUntilIdle();
        return scene;
    }

    /// <summary>
    /// Fails the test if the button could not be clicked. n picks among buttons of the same name
    /// and is 1-based, as the labels[answer - 1] check in the reply test shows.
    /// </summary>
    static void Click(PhoneScene scene, string button, int n = 1)
    {
        Assert.True(scene.Click(button, n));
        PlayerLoop.RunUntilIdle();
    }

    /// <summary>
    /// Reads the TextMeshPro text of the first descendant whose name matches the regex. When
    /// nothing matches, the lookup returns null and GetComponent throws, so the test errors instead
    /// of failing an assertion.
    /// </summary>
    static string Text(Transform t, string child) => t.RecursiveFindChildByRegex(child).GetComponent<TextMeshProUGUI>().text;

    static string[] Children(Transform parent, Func<Transform, string> describe) => Enumerable.Range(0, parent.childCount).Select(i => describe(parent.GetChild(i))).ToArray();

    /// <summary>
    /// Turns each message into its prefab name, with "(Clone)" replaced by a colon, followed by its
    /// first text, or by the sprite name of its first Image when it has no text. A cloned
    /// MessageOther holding "Hola" becomes "MessageOther:Hola", and the entries are joined with
    /// "|".
    /// </summary>
    static string Chat(PhoneScene scene) => string.Join("|", Children(scene.messages, message =>
        message.name.Replace("(Clone)", ":") + (message.GetComponentInChildren<TextMeshProUGUI>()?.text ?? message.GetComponentInChildren<Image>().sprite.name)));

    [Fact]
    public void IncomingLinesBecomeTextsTypingPicturesMissedCallsAndABlock()
    {
        // 74 characters including the "21:01" suffix, which gives 74 / 44 = 1 in the height check
        // below.
        const string longText = "Este mensaje es bastante largo, tiene más de cuarenta y cuatro letras21:01";
        // Console output is captured so the notification sound lines can be counted, and the
        // original writer is restored after the run.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // The line "2" is expected to hold the typing label for two seconds, and the "block" line
        // adds no chat entry.
        var scene = new PhoneScene("Hola, ¿qué tal?20:58\n2\nPLAYA.png20:59\nllamada perdida 21:00\n" + longText + "\nblock\n* Vale21:02");
        // Single also asserts that the scene holds exactly one sprite. Renaming it lets the chat
        // check show that the PLAYA.png line picked this sprite.
        scene.sprites.Single().name = "playa";
        // After one frame the typing label must already show. Otherwise the loop exits at once and
        // the two-second check fails.
        PlayerLoop.Frame();
        float typing = Time.time;
        while (scene.state.text == "escribiendo...")
        {
            PlayerLoop.Frame();
        }
        Assert.Equal(2, Time.time - typing);
        PlayerLoop.RunUntilIdle();
        Console.SetOut(console);

        // The long message loses only its last five characters, the time, while the missed call
        // keeps its time and trailing newline.
        Assert.Equal("MessageOther:Hola, ¿qué tal?|PictureOther:playa|MissedCall:llamada perdida 21:00\n|MessageOther:" + longText[..^5], Chat(scene));
        Assert.Equal("20:58", Text(scene.messages.GetChild(0), "Date"));
        Assert.Equal("21:01", scene.hour.text);
        // For the 74-character text this is 100 + 56 * 1 = 156.
        int height = 100 + 56 * (longText.Length / 44);
        Assert.Equal(height, scene.messages.GetChild(3).GetComponent<RectTransform>().sizeDelta.y);
        // With a height of 156, the expected list height is 100 + 33 + 520 + 135 + 156 + 33 = 977.
        Assert.Equal(100 + 33 + 520 + 135 + height + 33, scene.messages.GetComponent<RectTransform>().sizeDelta.y);
        Assert.Equal(3, output.ToString().Split('\n').Count(line => line == "[sound] Notification"));
        // Once the story stops, the typing label is expected to be empty and the avatar to keep
        // its placeholder.
        Assert.Equal("", scene.state.text);
        Assert.Same(scene.placeholderAvatar, scene.avatar.sprite);

        // Called directly on the singleton. The trailing time goes to the header hour, leaving
        // "Adiós" as the body of the fifth entry.
        UIController.Instance.InstantiateMessageOther("Adiós10:30\n");
        Assert.Equal("Adiós", Text(scene.messages.GetChild(4), "Body"));
        Assert.Equal("10:30", scene.hour.text);
    }

    [Theory]
    [InlineData(1, "MessageYou:Qué tal|MessageOther:Bien|")]
    [InlineData(2, "PictureYou:foto|")]
    [InlineData(3, "")]
    public void ASentReplyIsPostedAndTheStoryGoesOnWithoutItsEcho(int answer, string posted)
    {
        PhoneScene scene = Play(Replies);
        Click(scene, "whatsapp");
        Click(scene, "write");
        // Labels are read before sending, because sending replaces the answer list.
        string[] labels = Children(scene.answers, a => Text(a, "Label"));
        Assert.Equal(new[] { "Qué tal", "foto.png", "Dejar en leído" }, labels);

        // Answer 3, "Dejar en leído", is expected to post nothing at all.
        Click(scene, "answer", answer);
        Assert.Equal(labels[answer - 1], scene.preview.text);
        Click(scene, "send");

        // Whatever the choice, the story resumes with "Adiós", and the next answer set holds only
        // "Vale".
        Assert.Equal("MessageOther:Hola|" + posted + "MessageOther:Adiós", Chat(scene));
        Assert.Equal(new[] { "Vale" }, Children(scene.answers, a => Text(a, "Label")));
    }

    [Fact]
    public void WriteOpensTheReplyPanelBackAndSendCloseItAndASecondBackGoesHome()
    {
        PhoneScene scene = Play(Replies);
        Click(scene, "whatsapp");
        Click(scene, "write");
        // Writing is expected to raise the reply panel from -500 to 0, lift the chat and send bar
        // by 500, and unlock scrolling.
        Assert.Equal(new[] { 0f, 500f, 500f }, new[] { scene.replyPanel, scene.chat, scene.sendBar }.Select(r => r.anchoredPosition.y));
        Assert.Equal(ScrollRect.MovementType.Unrestricted, scene.scroll.movementType);

        // The first back closes only the panel. It restores the positions and elastic scrolling
        // while WhatsApp stays visible.
        Click(scene, "back");
        Assert.Equal(new[] { -500f, 0f, 0f }, new[] { scene.replyPanel, scene.chat, scene.sendBar }.Select(r => r.anchoredPosition.y));
        Assert.Equal(ScrollRect.MovementType.Elastic, scene.scroll.movementType);
        Assert.Equal(1, scene.whatsapp.alpha);

        // Sending with no answer picked closes the panel and posts nothing.
        Click(scene, "write");
        Click(scene, "send");
        Assert.Equal(-500, scene.replyPanel.anchoredPosition.y);
        Assert.Equal("MessageOther:Hola", Chat(scene));
        Assert.Equal(1, scene.whatsapp.alpha);

        // With the panel already closed, back returns to the home screen.
        Click(scene, "back");
        Assert.Equal((1, 0), (scene.home.alpha, scene.whatsapp.alpha));
    }

    [Fact]
    public void EachAppButtonFadesItsScreenInAndTheOthersOut()
    {
        PhoneScene scene = Play("Hola20:58\n* Vale20:59");
        CanvasGroup[] screens = { scene.home, scene.whatsapp, scene.instagram, scene.ebook };
        // Starts at 1 because index 0 is home itself, and each pass first returns home, so every
        // app is opened from there.
        for (int app = 1; app < screens.Length; app++)
        {
            Click(scene, "home");
            Assert.True(scene.Click(screens[app].name.Replace("Screen", "")));
            // After one frame the target screen is mid-fade and not yet interactable.
            PlayerLoop.Frame();
            Assert.InRange(screens[app].alpha, 0.01f, 0.99f);
            Assert.False(screens[app].interactable);

            PlayerLoop.RunUntilIdle();
            Assert.Equal(screens.Select(s => s == screens[app] ? 1f : 0f), screens.Select(s => s.alpha));
            Assert.Equal(screens.Select(s => s == screens[app]), screens.Select(s => s.interactable && s.blocksRaycasts));
            // While an app screen is open, the instagram button is expected to refuse clicks, even
            // when instagram itself is showing.
            Assert.False(scene.Click("instagram"));
        }
    }

    [Theory]
    [InlineData("whatsapp")]
    [InlineData("ebook")]
    public void NewLinesAddTheDaysMissedCallsButThe25thAndFadeThroughBlackToHome(string app)
    {
        // Nine "new" lines followed by an answer. The day list below expects one missed call per
        // day from the 18th to the 26th except the 25th, eight entries in all.
        var scene = new PhoneScene(string.Concat(Enumerable.Repeat("new\n", 9)) + "* Vale20:59");
        PlayerLoop.Frame();
        Assert.True(scene.Click(app));
        float darkest = 0;
        // Runs six seconds of frames while recording the darkest fade alpha, so the test can
        // require one fully black frame that a check of the final state alone would miss.
        for (int frame = 0; frame < 6 / Time.deltaTime; frame++)
        {
            PlayerLoop.Frame();
            darkest = Math.Max(darkest, scene.fade.color.a);
        }
        PlayerLoop.RunUntilIdle();

        Assert.Equal(1, darkest);
        Assert.Equal(0, scene.fade.color.a);
        // Whichever app was opened, the fade is expected to end on home with the app screens
        // hidden.
        Assert.Equal((1, 0, 0), (scene.home.alpha, scene.whatsapp.alpha, scene.ebook.alpha));
        Assert.False(scene.ebook.interactable);
        string[] days = { "18", "19", "20", "21", "22", "23", "24", "26" };
        Assert.Equal(string.Join("|", days.Select(day => "MissedCall:" + day + " de Noviembre de 2018")), Chat(scene));
    }

    [Fact]
    public void TheFeedShowsTheNewestDayFirstAndRepeatsTheLastDayAsset()
    {
        // Three "new" lines give three feed days.
        PhoneScene scene = Play("new\nnew\nnew\n* Vale20:59");
        Click(scene, "instagram");

        Assert.Equal(1, scene.instagram.alpha);
        // Newest first. Only days[0] and days[1] exist in the expected list, so the newest day
        // reuses the photos of days[1].
        var expected = scene.days[1].photos.Concat(scene.days[1].photos).Concat(scene.days[0].photos)
            .Select(p => string.Join("|", p.avatar.name, p.userName, p.image.name, p.userName, p.commentText, p.likeText));
        // Avatar and image are read by fixed child position, 0 and 2, and the texts by name. The
        // user name appears both in the header and in "downUser".
        Assert.Equal(expected, Children(scene.feed, post => string.Join("|", post.GetChild(0).GetComponent<Image>().sprite.name,
            Text(post, "userName"), post.GetChild(2).GetComponent<Image>().sprite.name, Text(post, "downUser"), Text(post, "comment"), Text(post, "like"))));
        // Expected feed height is 6 * 1330 = 7980.
        Assert.Equal(6 * 1330, scene.feed.sizeDelta.y);
    }

    [Fact]
    public void TheStoryEndLoadsScene1FiveSecondsAfterTheLastLine()
    {
        var scene = new PhoneScene("Adiós20:58");
        // The only line is posted in this first frame. Frames then advance until the build index
        // leaves 0, which must happen exactly five seconds later.
        PlayerLoop.Frame();
        float lastLine = Time.time;
        Assert.Equal("MessageOther:Adiós", Chat(scene));
        while (SceneManager.GetActiveScene().buildIndex == 0)
        {
            PlayerLoop.Frame();
        }
        Assert.Equal(5, Time.time - lastLine);
    }
}
