/*
 * Collects photo URLs for the game: InitListImages starts a coroutine only when the network is
 * reachable, and that coroutine downloads a key file from BallManager.urlKeys, searches Flickr by
 * BallManager.flickrTag and appends one JPEG URL for each photo element. urlImages grows only
 * after both downloads succeed, and any failure logs an error and leaves the list as it was.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class ImageGetter : MonoBehaviour
{
    public static ImageGetter Instance { get; private set; }

    /// <summary>
    /// Calling InitListImages again appends a second set of URLs, because nothing here clears the
    /// list.
    /// </summary>
    public List<string> urlImages = new List<string>();

    void Awake()
    {
        Instance = this;
    }

    // False when there is no internet, so that the game plays the bundled photos; else the list
    // is filled in the background.
    public bool InitListImages()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        StartCoroutine(LoadListImages());

        return true;
    }

    IEnumerator LoadListImages()
    {
        var keys = new WWW(BallManager.urlKeys);

        yield return keys;

        if (!string.IsNullOrEmpty(keys.error))
        {
            Debug.LogError("keys download failed: " + keys.error);
            yield break;
        }

        // The first line of the keys file is the photo-search API key.
        var apiKey = keys.text.Split('\n')[0].Trim();

        var search = new WWW(string.Format("http://api.flickr.com/services/rest/?method=flickr.photos.search&api_key={0}&tags={1}", apiKey, BallManager.flickrTag));

        yield return search;

        if (!string.IsNullOrEmpty(search.error))
        {
            Debug.LogError("photo search failed: " + search.error);
            yield break;
        }

        var answer = XElement.Parse(search.text);

        if ((string)answer.Attribute("stat") != "ok")
        {
            Debug.LogError("photo search failed: " + (string)answer.Element("err").Attribute("msg"));
            yield break;
        }

        foreach (var photo in answer.Descendants("photo"))
        {
            urlImages.Add(string.Format("http://farm{0}.staticflickr.com/{1}/{2}_{3}.jpg",
                (string)photo.Attribute("farm"), (string)photo.Attribute("server"), (string)photo.Attribute("id"), (string)photo.Attribute("secret")));
        }
    }
}
