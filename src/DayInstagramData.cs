/*
 * Asset holding one day's label and the list of posts added to the feed on that day.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Instagram Day_000", menuName = "Instagram/Day", order = 0)]
public class DayInstagramData : ScriptableObject
{
    public string day;
    public List<InstagramPhotoData> photos;
}
