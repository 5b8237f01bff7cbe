/*
 * Checks the shared utilities: transform lookups by name and by regex, the two singleton bases
 * across scene loads and quit, and DOTween yield instructions used inside coroutines. Tests that
 * need an empty scene load scene 0 first, and time advances only through PlayerLoop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's scene is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UtilityTests
{
    /// <summary>
    /// These empty subclasses give each singleton base a concrete type whose Instance can be
    /// checked.
    /// </summary>
    class Solo : Singleton<Solo>
    {
    }

    class Global : GlobalSingleton<Global>
    {
    }

    /// <summary>
    /// Exists only to run the tween test's coroutines.
    /// </summary>
    class Host : MonoBehaviour
    {
    }

    /// <summary>
    /// Creates an empty named GameObject under parent. Children keep their creation order, and the
    /// lookup order checked below depends on it.
    /// </summary>
    static Transform Child(Transform parent, string name)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent);
        return child;
    }

    [Fact]
    public void TransformLookupsMatchDepthFirstOrDirectChildrenOnly()
    {
        // The root is itself named "Body", so the lookups below also show that the root is never
        // returned.
        Transform root = new GameObject("Body").transform;
        Transform deep = Child(Child(root, "Panel"), "Body");
        Transform body2 = Child(root, "body2");
        Transform date = Child(root, "Date");

        // Exact name match ignoring case, searched depth first, so the Body under Panel wins.
        // "Bod" finds nothing, which shows that partial names don't match.
        Assert.Same(deep, root.RecursiveFindChild("BODY"));
        Assert.Null(root.RecursiveFindChild("Bod"));
        // The regex ignores case here, and the Panel subtree is searched before the later sibling
        // body2.
        Assert.Same(deep, root.RecursiveFindChildByRegex("^body"));
        Assert.Same(date, root.RecursiveFindChildByRegex("date"));
        Assert.Null(root.RecursiveFindChildByRegex("like"));
        Assert.Null(deep.RecursiveFindChild("Body"));
        // Only direct children are tested, so the nested Body is skipped and body2 matches.
        Assert.Same(body2, root.FindChildByRegex("body"));
        Assert.Null(root.FindChildByRegex("zzz"));
        // Also direct children only, in child order. Panel and Date contain "a", while body2 has
        // none and the nested Body is not a direct child.
        Assert.Equal(new[] { root.GetChild(0), date }, root.GetAllChildsByRegex(new Regex("a")));
    }

    [Fact]
    public void SingletonsFindOrCreateTheirInstanceAndOnlyGlobalOnesSurviveALoad()
    {
        // Loading scene 0 clears the scene, so objects left by an earlier test can't answer
        // Instance.
        SceneManager.LoadScene(0);
        Solo placed = new GameObject("placed").AddComponent<Solo>();
        Assert.Same(placed, Solo.Instance);
        // With none placed, Global.Instance creates one named after its type.
        Global global = Global.Instance;
        Assert.Equal("Global", global.name);

        // After a reload the global instance is kept. The placed Solo is gone, and a new one named
        // "Solo" is created on demand.
        SceneManager.LoadScene(0);
        Assert.Same(global, Global.Instance);
        Solo fresh = Solo.Instance;
        Assert.NotSame(placed, fresh);
        Assert.Equal("Solo", fresh.name);

        // After quit, neither base returns an instance.
        PlayerLoop.Quit();
        Assert.Null(Solo.Instance);
        Assert.Null(Global.Instance);
    }

    [Fact]
    public void TweenWaitsHoldACoroutineUntilTheirMoment()
    {
        SceneManager.LoadScene(0);
        CanvasGroup group = new GameObject("group").AddComponent<CanvasGroup>();
        group.alpha = 0;
        // Fades alpha from 0 to 1 over one second. Each wait below runs in its own coroutine on
        // host and records when it resumed.
        Tween fade = group.DOFade(1, 1);
        var resumed = new Dictionary<string, float>();
        Host host = new GameObject("host").AddComponent<Host>();
        float start = Time.time;
        void Wait(string name, CustomYieldInstruction wait) => host.StartCoroutine(Until(name, wait, resumed));
        Wait("start", new DOTweenCYInstruction.WaitForStart(fade));
        Wait("position", new DOTweenCYInstruction.WaitForPosition(fade, 0.5f));
        Wait("completion", new DOTweenCYInstruction.WaitForCompletion(fade));
        Wait("kill", new DOTweenCYInstruction.WaitForKill(fade));
        Wait("loops", new DOTweenCYInstruction.WaitForElapsedLoops(fade, 1));
        Wait("rewind", new DOTweenCYInstruction.WaitForRewind(fade));

        PlayerLoop.RunUntilIdle();

        float frame = Time.deltaTime;
        // Start releases within one to two frames and position at half a second. Completion, kill,
        // elapsed loops and rewind all release at the one-second end, each with two frames of
        // slack.
        Assert.InRange(resumed["start"] - start, frame, 2 * frame);
        Assert.InRange(resumed["position"] - start, 0.5f, 0.5f + 2 * frame);
        foreach (string wait in new[] { "completion", "kill", "loops", "rewind" })
        {
            Assert.InRange(resumed[wait] - start, 1, 1 + 2 * frame);
        }
        Assert.Equal(1, group.alpha);
    }

    /// <summary>
    /// Stores the resume time under name. A wait that never releases leaves its key missing, so the
    /// test's lookup throws instead of comparing.
    /// </summary>
    static IEnumerator Until(string name, CustomYieldInstruction wait, Dictionary<string, float> resumed)
    {
        yield return wait;
        resumed[name] = Time.time;
    }
}
