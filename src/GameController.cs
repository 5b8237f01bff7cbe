/*
 * Runs a chat-style Ink story. Each refresh steps the story forward and turns every line into a UI
 * action, then offers the current choices as answer buttons. SetAnswer previews a picked choice.
 * Answer posts it, selects it in the story and starts another refresh. Lines are tested in order
 * against a .png pattern, an integer delay, then the keywords for a new day, a block and a missed
 * call. When no choices remain, the game waits five seconds and loads scene 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ink.Runtime;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameController : Singleton<GameController>
{
    [SerializeField]
    private List<Sprite> sprites;

    [SerializeField]
    private TextAsset inkStoryAsset;
    [SerializeField]
    private AudioSource notificationSound;
    [SerializeField]
    private Sprite placeholderAvatar;

    private Story story;

    private Choice actualChoice;

    /// <summary>
    /// Answer sets this flag so that the next refresh treats its first plain line as the player's
    /// own answer and does not post it again. That line then clears both the choice and the flag.
    /// </summary>
    private bool justAnswered = false;
    /// <summary>
    /// Day of the month used in missed-call labels; each new-day line increments it.
    /// </summary>
    private int numberDay = 18;
    // Start is called before the first frame update
    void Start()
    {
        story = new Story(inkStoryAsset.text);

        StartCoroutine(RefreshStory());
    }    

    public void SetAnswer(Choice choice)
    {
        actualChoice = choice;

        Singleton<UIController>.Instance.SetMessagePreview(choice.text.Substring(0, choice.text.Length-5));

    }

    public void Answer()
    {
        if(actualChoice != null)
        {
            if (new Regex(@"(.*).png").IsMatch(actualChoice.text))
            {
                // Captures[0] is the whole match, and cutting its last four characters leaves a
                // name pattern. For example, "cat.png" gives "cat", which is matched
                // case-insensitively against the sprite names, and the first hit is used.
                string pictureMatch = new Regex(@"(.*).png").Match(actualChoice.text).Captures[0].Value;
                Regex spriteNameRegex = new Regex(pictureMatch.Substring(0, pictureMatch.Length - 4), RegexOptions.IgnoreCase);
                Sprite foundSprite = sprites.Where(sprite => spriteNameRegex.IsMatch(sprite.name)).ToArray()[0];
                Singleton<UIController>.Instance.InstantiateMessageYou(foundSprite);
            }
            else
            {
                // Choices that match this phrase still advance the story but are not posted as a
                // message.
                if(!new Regex(@"Dejar en le", RegexOptions.IgnoreCase).IsMatch(actualChoice.text))
                    Singleton<UIController>.Instance.InstantiateMessageYou(actualChoice.text.Trim());
            }
            // The choice must be selected before refreshing; until then the story cannot continue.
            story.ChooseChoiceIndex(actualChoice.index);

            justAnswered = true;
            StartCoroutine(RefreshStory());
        }
    }

    public IEnumerator RefreshStory()
    {
        Singleton<UIController>.Instance.CleanAnswers();
        Singleton<UIController>.Instance.SetMessagePreview("Escribe algo...");

        while (story.canContinue)
        {
            string text = story.Continue();
            int time = 0;
            // While justAnswered is set, picture lines fall through to the plain-text branch
            // instead of being shown.
            if (new Regex(@"(.*).png").IsMatch(text) && !justAnswered)
            {
                Singleton<UIController>.Instance.SetStateText("en línea");
                string pictureMatch = new Regex(@"(.*).png").Match(text).Captures[0].Value;
                Debug.Log(pictureMatch);
                Regex spriteNameRegex = new Regex(pictureMatch.Substring(0, pictureMatch.Length - 4), RegexOptions.IgnoreCase);
                Sprite foundSprite = sprites.Where(sprite => spriteNameRegex.IsMatch(sprite.name)).ToArray()[0];
                Singleton<UIController>.Instance.InstantiateMessageOther(foundSprite);
                notificationSound.Play();
            }
            else if (int.TryParse(text, out time))
            {
                Singleton<UIController>.Instance.SetStateText("escribiendo...");
                // A numeric line is a delay in seconds. For example, "3" shows the typing status
                // and pauses for three seconds.
                yield return new WaitForSeconds(time);
            }
            else if (new Regex(@"new", RegexOptions.IgnoreCase).IsMatch(text))
            {

                yield return new WaitForSeconds(2.0f);
                // When the counter is 25, no missed-call message is shown. Starting from 18, the
                // first new-day line logs day 18 and moves the counter to 19.
                if (numberDay != 25)
                {
                    Singleton<UIController>.Instance.InstantiateLostCallMessage(numberDay.ToString() + " de Noviembre de 2018");
                }
                numberDay++;


                
                Singleton<UIController>.Instance.FadeOutAndIn();
                Singleton<InstagramController>.Instance.NewDay();

                yield return new WaitForSeconds(Singleton<UIController>.Instance.FadeTime *3);
            }
            else if (new Regex(@"block", RegexOptions.IgnoreCase).IsMatch(text))
            {
                Singleton<UIController>.Instance.SetStateText(string.Empty);
                
                Singleton<UIController>.Instance.ChangeAvatarImage(placeholderAvatar);
            }
            else if (new Regex(@"llamada perdida", RegexOptions.IgnoreCase).IsMatch(text))
            {
                Singleton<UIController>.Instance.InstantiateLostCallMessage(text);
            }

            else
            {
                Singleton<UIController>.Instance.SetStateText("en línea");
                if (justAnswered)
                {
                    actualChoice = null;
                    justAnswered = false;
                }
                else
                {
                    Singleton<UIController>.Instance.InstantiateMessageOther(text.Trim());
                    notificationSound.Play();

                }
            }
        }

        // Each current choice becomes an answer button. The coroutine then ends until Answer
        // starts a new one.
        if(story.currentChoices.Count > 0)
        {
            for(int i = 0; i < story.currentChoices.Count; i++)
            {
                Choice choice = story.currentChoices[i];
                Singleton<UIController>.Instance.InstantiateAnswer(choice);
            }
        }
        else
        {
            Debug.Log("Dia acabado");
            yield return new WaitForSeconds(5.0f);
            SceneManager.LoadScene(1);
        }

        yield return null;
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
