/*
 * Serializable asset data for a readme: an icon, a title, a layout flag, and sections holding a
 * heading, text, link text and URL.
 */
using UnityEngine;

#pragma warning disable 649
public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;
    public Section[] sections;
    public bool loadedLayout;

    [System.Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }
}
#pragma warning restore 649
