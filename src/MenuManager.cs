/*
 * Shows one menu panel at a time and fills the bomb label once, in Start, from
 * BallManager.Instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    public static MenuManager Instance { get; private set; }

    public GameObject[] panels;

    public Text menuTextBomb;

    private Action<int> panelCallback;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        menuTextBomb.text = BallManager.Instance.BombCount.ToString();
    }

    // Shows panels[index] alone and hands index to the callback that the previous switch left.
    public void SwtichPanel(int index, Action<int> callback = null)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            // An index outside the array, such as -1, hides every panel.
            panels[i].SetActive(i == index);
        }

        // Taken out before it runs, so a callback that itself switches panels is not called again.
        var previous = panelCallback;
        panelCallback = callback;

        if (previous != null)
            previous(index);
    }
}
