/*
 * Turns one story choice into an answer button; clicking it hands that choice to the game
 * controller for preview.
 */
using UnityEngine;
using Ink.Runtime;
using TMPro;
using UnityEngine.UI;

public class Answer : MonoBehaviour
{
    private Choice choiceInk;

    public void SetChoice(Choice choice)
    {
        choiceInk = choice;
        // The label drops the choice text's last five characters.
        GetComponentInChildren<TextMeshProUGUI>().text = choice.text.Substring(0, choice.text.Length-5);
        GetComponent<Button>().onClick.AddListener(() => Singleton<GameController>.Instance.SetAnswer(choiceInk));
    }

    void Update()
    {
        
    }
}
