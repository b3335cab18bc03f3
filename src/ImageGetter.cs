using System.Collections.Generic;
using UnityEngine;

public class ImageGetter : MonoBehaviour
{
    public static ImageGetter Instance { get; private set; }

    public List<string> urlImages = new List<string>();

    void Awake()
    {
        Instance = this;
    }

    // False when there is no internet, so that the game plays the bundled photos.
    public bool InitListImages()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        return true;
    }
}
