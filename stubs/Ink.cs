// Stand-in for ink's runtime (namespace Ink.Runtime), not ink itself: only the members that src calls.
// It plays the plainest subset of ink's source: content lines, choices ("* text") each followed by its
// branch, and gathers ("-", alone or before a line) where the branches meet again. Indentation means nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ink.Runtime
{
    public class Choice
    {
        public string text { get; internal set; }
        public int index { get; internal set; }
        internal int line;
    }

    public class Story
    {
        readonly string[] lines;
        int position;
        // Where the chosen branch's block ends: its gather, or the end of the text.
        int blockEnd;
        // A chosen text is told again as the next line, as ink does for a choice written without brackets.
        string echo;

        public Story(string text)
        {
            lines = text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
            Settle();
        }

        public List<Choice> currentChoices { get; } = new List<Choice>();

        public bool canContinue => echo != null || position < lines.Length && !IsChoice(position);

        public string Continue()
        {
            string line = echo ?? lines[position++].TrimStart('-').Trim();
            echo = null;
            Settle();
            return line + "\n";
        }

        public void ChooseChoiceIndex(int index)
        {
            Choice choice = currentChoices[index];
            echo = choice.text;
            position = choice.line + 1;
            int gather = Array.FindIndex(lines, position, line => line.StartsWith('-'));
            blockEnd = gather < 0 ? lines.Length : gather;
            Settle();
        }

        bool IsChoice(int line) => lines[line].StartsWith('*');

        void Settle()
        {
            while (true)
            {
                if (position < blockEnd && IsChoice(position))
                {
                    position = blockEnd;
                }
                else if (position < lines.Length && lines[position] == "-")
                {
                    position++;
                }
                else
                {
                    break;
                }
            }
            currentChoices.Clear();
            for (int line = position; !canContinue && line < lines.Length && !lines[line].StartsWith('-'); line++)
            {
                if (IsChoice(line))
                {
                    currentChoices.Add(new Choice { text = lines[line].Substring(1).Trim(), index = currentChoices.Count, line = line });
                }
            }
        }
    }
}
