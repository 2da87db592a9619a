using UnityEngine;
using System.Collections.Generic;

public class LevelStart : MonoBehaviour
{
    public List<GameObject> itemsToDeactivate = new List<GameObject>();
    public List<GameObject> tutorialPages = new List<GameObject>();

    private int currentPage;

    // Stop time and disable all the inactive print items until the level is started.

    void Start()
    {
        // Scaled time stops; the real-time TimeUtil animations still run during the tutorial.
        Time.timeScale = 0;

        for(int i = 0; i < itemsToDeactivate.Count; i++)
        {
            itemsToDeactivate[i].SetActive(false);
        }

        SwitchToPage(0);
    }

    // Scroll through the tutorial pages to display the desired message for the run.

    public void SwitchToPreviousPage()
    {
        SwitchToPage(currentPage - 1);
    }

    public void SwitchToNextPage()
    {
        SwitchToPage(currentPage + 1);
    }

    private void SwitchToPage(int page)
    {
        // Wraps around: past the last page returns to 0, and before 0 goes to the last page.
        if (page >= tutorialPages.Count)
        {
            page = 0;
        }
        else if (page < 0)
        {
            page = tutorialPages.Count - 1;
        }
        for (int i = 0; i < tutorialPages.Count; i++)
        {
            tutorialPages[i].SetActive(false);
        }
        // Needs at least one tutorial page, or this index fails.
        tutorialPages[page].SetActive(true);
        currentPage = page;
    }

    // Activate the inactive level items, disable this object and resume time.

    public void LaunchLevel()
    {
        for(int i = 0; i < itemsToDeactivate.Count; i++)
        {
            itemsToDeactivate[i].SetActive(true);
        }

        this.gameObject.SetActive(false);

        Time.timeScale = 1;
    }
}
