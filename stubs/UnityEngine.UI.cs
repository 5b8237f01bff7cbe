// Stand-in for Unity's UI, TextMesh Pro and scene loading (UnityEngine.UI, TMPro,
// UnityEngine.SceneManagement), not Unity itself: only the members that src and the example call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Component
    {
        // Listeners added at run time belong to this button alone: they are not copied by Instantiate.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> calls = new List<Action>();

            public void AddListener(Action call) => calls.Add(call);

            // The host's click.
            public void Invoke() => calls.ToList().ForEach(call => call());
        }
    }

    public class ScrollRect : Component
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        public MovementType movementType = MovementType.Elastic;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() => active;

        // Scenes are not written: loading one destroys what DontDestroyOnLoad did not keep and puts nothing in.
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (GameObject gameObject in Object.scene.Where(go => go.transform.parent == null && !go.kept).ToList())
            {
                gameObject.DestroyNow();
            }
            active = new Scene { buildIndex = sceneBuildIndex };
        }
    }
}
