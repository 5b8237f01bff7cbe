/*
 * Builds the feed one day at a time. Each NewDay call inserts that day's posts at the top of a
 * growing list and redraws the whole feed through the UI controller.
 */
using System.Collections.Generic;
using UnityEngine;
using Ink.Runtime;
using UnityEngine.SceneManagement;

public class InstagramController : Singleton<InstagramController>
{
    [SerializeField]
    private List<DayInstagramData> daysData;

    private List<InstagramPhotoData> actualData;

    [SerializeField]
    private List<string> userNamesTL;
    private List<string> actualUserNames;

    /// <summary>
    /// Starts at -1 so that the first NewDay reads day 0.
    /// </summary>
    private int indexDay = -1;

    protected override void Awake()
    {
        base.Awake();

        actualData = new List<InstagramPhotoData>();
    }

    public void NewDay()
    {
        indexDay++;
        SetNormalUsernames();

        // Clamping reuses the last day's posts once the days run out.
        actualData.InsertRange(0, daysData[Mathf.Clamp(indexDay, 0, daysData.Count-1)].photos);


        Singleton<UIController>.Instance.InstantiateInstagramPhotos(actualData);
    }

    public void SetConcreteUsername(string username)
    {
        actualUserNames.Clear();
        actualUserNames.Add(username);
    }

    public void SetNormalUsernames()
    {
        actualUserNames = new List<string>(userNamesTL);
    }
}
