/*
 * Extension methods that find a transform's children by exact name or by regex. The recursive
 * forms search depth first: each child is tested, then its whole subtree, before the next sibling,
 * and the first hit or null is returned. The flat forms look only at direct children. Patterns
 * given as strings are compiled case-insensitive.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TransformUtils
{
    public static Transform RecursiveFindChild(this Transform transform, string name)
    {
        Transform children = null;
        int index = 0;

        if (transform.childCount == 0)
        {
            return null;
        }

        children = transform.GetChild(0);

        while(children != null)
        {
            // The names are compared ordinally and ignoring case, so "Avatar" matches "avatar".
            if(children.name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
            {
                return children;
            }

            // A hit from the subtree is returned on the next pass, because its name matches. A
            // null result moves the search on to the next sibling.
            children = children.RecursiveFindChild(name);

            if (children == null)
            {
                index++;

                if (index < transform.childCount)
                {
                    children = transform.GetChild(index);
                }
                else
                {
                    children = null;
                }
            }
            
        }

        return children;
    }

    public static Transform RecursiveFindChildByRegex(this Transform transform, string regex)
    {
        return transform.RecursiveFindChildByRegex(new Regex(regex, RegexOptions.IgnoreCase));
    }
    public static Transform RecursiveFindChildByRegex(this Transform transform, Regex regex)
    {
        Transform children = null;
        int index = 0;

        if (transform.childCount == 0)
        {
            return null;
        }

        children = transform.GetChild(0);

        while (children != null)
        {
            // IsMatch succeeds on any substring of the name, so the pattern "like" also matches a
            // child named "likes".
            if (regex.IsMatch(children.name))
            {
                return children;
            }

            children = children.RecursiveFindChildByRegex(regex);

            if (children == null)
            {
                index++;

                if (index < transform.childCount)
                {
                    children = transform.GetChild(index);
                }
                else
                {
                    children = null;
                }
            }

        }

        return children;
    }


    /// <summary>
    /// Checks direct children only, in index order, and returns the first match or null.
    /// </summary>
    public static Transform FindChildByRegex(this Transform transform, Regex regex)
    {
        Transform child = null;

        for (int i = 0; i < transform.childCount; i++)
        {
            if (regex.IsMatch(transform.GetChild(i).name))
            {
                child = transform.GetChild(i);
                break;
            }
        }

        return child;
    }


    public static Transform FindChildByRegex(this Transform transform, string regex)
    {
        return transform.FindChildByRegex(new Regex(regex, RegexOptions.IgnoreCase));
    }

    /// <summary>
    /// Collects every direct child whose name matches, in index order; the array is empty when none
    /// match.
    /// </summary>
    public static Transform[] GetAllChildsByRegex(this Transform transform, Regex regex)
    {
        List<Transform> childs = new List<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            if (regex.IsMatch(transform.GetChild(i).name))
            {
                childs.Add( transform.GetChild(i));
            }
        }

        return childs.ToArray();
    }
}
