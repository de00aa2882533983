using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lays out the achievement rows vertically under contentTransform and clamps scrolling; rows stack
/// downward with negative y.
/// </summary>
public class AchievementsListUI : MonoBehaviour
{
    //ATRIBUTES
    public GameObject achievementGameObject;
    public float closedElementHeight, openedElementHeight, spaceBetweenElements;
    public RectTransform contentTransform;
    private float contentTransformHeight;
    private List<GameObject> achievementGOList;
    private List<Achievement> achievementList;
    private float minListHeight;
    public float maxListHeight;
    private Vector3 contentAuxVec, lastListHeightAuxVec;

    private void Awake()
    {
        contentAuxVec = new Vector3();
        lastListHeightAuxVec = new Vector3();

        // The starting bottom offset of the content is kept as a baseline that
        // recalculateMaxHeight subtracts.
        contentTransformHeight = contentTransform.offsetMin.y;

        NotificationCenter.DefaultCenter.AddObserver(this, "AchievementListLoaded");
        NotificationCenter.DefaultCenter.AddObserver(this, "NewAchievementsUnlocked");
        NotificationCenter.DefaultCenter.AddObserver(this, "AchievementsUpdated");
    }

    private void loadAhcievementsList()
    {
        //Get the local list of the achievements
        achievementList = AchievementCenterController.instance.AchievementList;

        //Create auxiliar variables
        GameObject itemCopy;
        RectTransform itemCopyRectTranform;
        AchievementUI itemCopyAchievementUI;
        Achievement actualAchievement;
        Vector2 auxVec2 = new Vector2();
        Vector3 auxVec3 = new Vector3();

        //A variable to keep track of the position of the items
        int pos = 0;

        //Initialize the list of gameobjects with the item to display
        achievementGOList = new List<GameObject>();

        //Iterate the local list of achievements
        for (int i = 0; i < achievementList.Count; i++)
        {
            //Only display the completed and in progress achievements
            if ((achievementList[i].State == Achievement.AchievementState.InProgress) || (achievementList[i].State == Achievement.AchievementState.Completed))
            {
                //Get the UI item
                itemCopy = Instantiate(achievementGameObject);
                itemCopyRectTranform = itemCopy.GetComponent<RectTransform>();
                itemCopyAchievementUI = itemCopy.GetComponent<AchievementUI>();
                actualAchievement = achievementList[i];

                //Add the item to the list
                achievementGOList.Add(itemCopy);

                //Set it as a child inside the content list
                itemCopy.transform.SetParent(contentTransform);

                //Set the new local position, scale and rotation
                auxVec3.Set(0, -5 + -pos * spaceBetweenElements + closedElementHeight * pos, 0);
                itemCopyRectTranform.localPosition = auxVec3;
                auxVec3.Set(1, 1, 1);
                itemCopyRectTranform.localScale = auxVec3;
                itemCopyRectTranform.localRotation = Quaternion.Euler(0, 0, 0);

                //Set its size
                auxVec2.Set(0, closedElementHeight);
                itemCopyAchievementUI.frameRectTransform.offsetMin = auxVec2;

                //Set the main achievement and a reference to the ItemList object and update its data (this will check if the achievement is completed or has progress)
                itemCopyAchievementUI.Achievement = actualAchievement;
                itemCopyAchievementUI.List = this;
                itemCopyAchievementUI.updateData();

                pos++;
            }
        }

        recalculateMaxHeight();
        NotificationCenter.DefaultCenter.PostNotification(this, "NewAchievementChanged");
    }

    private void addAchievementsToList(List<Achievement> newAchievements)
    {
        //Create auxiliar variables
        GameObject itemCopy;
        RectTransform itemCopyRectTranform;
        AchievementUI itemCopyAchievementUI;
        Achievement actualAchievement;
        Vector2 auxVec2 = new Vector2();
        Vector3 auxVec3 = new Vector3();

        //A variable to keep track of the position of the items (an empty list starts where loadAhcievementsList puts its first row)
        float initialPos = -4;
        if (achievementGOList.Count > 0)
        {
            initialPos = achievementGOList[achievementGOList.Count - 1].GetComponent<RectTransform>().localPosition.y + achievementGOList[achievementGOList.Count - 1].GetComponent<AchievementUI>().frameRectTransform.offsetMin.y;
        }
        int pos = 0;

        //Iterate the local list of achievements
        for (int i = 0; i < newAchievements.Count; i++)
        {
            //Get the UI item
            itemCopy = Instantiate(achievementGameObject);
            itemCopyRectTranform = itemCopy.GetComponent<RectTransform>();
            itemCopyAchievementUI = itemCopy.GetComponent<AchievementUI>();
            actualAchievement = newAchievements[i];

            //Add the item to the list
            achievementGOList.Add(itemCopy);

            //Set it as a child inside the content list
            itemCopy.transform.SetParent(contentTransform);

            //Set the new local position, scale and rotation
            auxVec3.Set(0, (initialPos - 1) + -pos * spaceBetweenElements + closedElementHeight * pos, 0);
            itemCopyRectTranform.localPosition = auxVec3;
            auxVec3.Set(1, 1, 1);
            itemCopyRectTranform.localScale = auxVec3;
            itemCopyRectTranform.localRotation = Quaternion.Euler(0, 0, 0);

            //Set its size
            auxVec2.Set(0, closedElementHeight);
            itemCopyAchievementUI.frameRectTransform.offsetMin = auxVec2;

            //Set the main achievement and a reference to the ItemList object and update its data (this will check if the achievement is completed or has progress)
            itemCopyAchievementUI.Achievement = actualAchievement;
            itemCopyAchievementUI.List = this;
            itemCopyAchievementUI.updateData();

            pos++;
        }

        recalculateMaxHeight();
        NotificationCenter.DefaultCenter.PostNotification(this, "NewAchievementChanged");
    }

    public IEnumerator itemPressed(string id, bool expanding)
    {
        //Find the achievement pressed in the list
        bool found = false;
        float timer = 0;
        int auxPos = 0;
        Vector3 auxVec3 = new Vector3();
         
        for (int i = 0; i < achievementGOList.Count; i++)
        {
            if (achievementGOList[i].GetComponent<AchievementUI>().Achievement.id.Equals(id))
            {
                found = true;
                // auxPos marks the first row after the pressed one; only those rows move.
                auxPos = i + 1;
                break;
            }
        }
 
        //If the achievement is found, the elements of the list will be displaced
        if (found)
        {
            //Store the actuall Y position of every item of the list that is after the achievement
            float[] actualPos = new float[achievementGOList.Count - auxPos];
            for (int i = 0; i < actualPos.Length; i++)
            {
                actualPos[i] = achievementGOList[i + auxPos].GetComponent<RectTransform>().localPosition.y;

            }
            
            //Timer to do the animation
            while (timer < 0.2)
            {
                timer += Time.deltaTime;

                int auxCounter = 0;

                for (int i = auxPos; i < achievementGOList.Count; i++)
                {
                    //Check if it is expanding or closing
                    if (expanding)
                    {
                        // The offset is openedElementHeight - closedElementHeight; expanding adds
                        // it and closing subtracts it, so with a downward layout these heights are
                        // negative.
                        auxVec3.Set(0, Mathf.Lerp(actualPos[auxCounter], actualPos[auxCounter] + (openedElementHeight - closedElementHeight), timer / 0.2f), 0);
                    }
                    else
                    {
                        auxVec3.Set(0, Mathf.Lerp(actualPos[auxCounter], actualPos[auxCounter] - (openedElementHeight - closedElementHeight), timer / 0.2f), 0);
                    }
                    
                    achievementGOList[i].GetComponent<RectTransform>().localPosition = auxVec3;
                    auxCounter++;
                }

                yield return null;
            }
        }

        //Recalculate the max height of the list (The list lenght fit the size of the achievements opened/closed)
        recalculateMaxHeight();
    }

    public void achievementFinished(AchievementUI achievementUi)
    {
        //Take the achievement game object
        achievementUi.gameObject.SetActive(false);

        //To link an animation to remove the achievement only if needed
        StartCoroutine(achievementFinishedCoroutine(achievementUi));
    }

    private IEnumerator achievementFinishedCoroutine(AchievementUI achievementUi)
    {
        //Find the achievement pressed in the list
        bool found = false;
        float timer = 0;
        int auxPos = 0;
        Vector3 auxVec3 = new Vector3();

        for (int i = 0; i < achievementGOList.Count; i++)
        {
            if (achievementGOList[i].GetComponent<AchievementUI>().Achievement.id.Equals(achievementUi.Achievement.id))
            {
                found = true;
                auxPos = i + 1;
                break;
            }
        }

        //If the achievement is found, the elements of the list will be displaced
        if (found)
        {
            //Store the actuall Y position of every item of the list that is after the achievement
            float[] actualPos = new float[achievementGOList.Count - auxPos];
            for (int i = 0; i < actualPos.Length; i++)
            {
                actualPos[i] = achievementGOList[i + auxPos].GetComponent<RectTransform>().localPosition.y;

            }

            //Timer to do the animation
            while (timer < 0.2)
            {
                timer += Time.deltaTime;

                int auxCounter = 0;

                for (int i = auxPos; i < achievementGOList.Count; i++)
                {
                    //Move the following items up
                    auxVec3.Set(0, Mathf.Lerp(actualPos[auxCounter], actualPos[auxCounter] - openedElementHeight + spaceBetweenElements, timer / 0.2f), 0);

                    achievementGOList[i].GetComponent<RectTransform>().localPosition = auxVec3;
                    auxCounter++;
                }

                yield return null;
            }
        }

        //Recalculate the max height of the list (The list lenght fit the size of the achievements opened/closed)
        recalculateMaxHeight();
    }

    private void updateAchievementsInfo()
    {
        if (achievementGOList != null)
        {
            for (int i = 0; i < achievementGOList.Count; i++)
            {
                achievementGOList[i].GetComponent<AchievementUI>().updateData();
            }
        }
    }

    private void recalculateMaxHeight()
    {
        //An empty list has nothing to scroll
        if (achievementGOList.Count == 0)
        {
            maxListHeight = 0;
            return;
        }

        //Calculate the max height of the list
        maxListHeight = ((achievementGOList[achievementGOList.Count - 1].GetComponent<RectTransform>().localPosition.y * -1) + (spaceBetweenElements * (achievementGOList.Count) - 1) + (openedElementHeight * -1)) - contentTransformHeight;

        //Avoid the error that not overflow would cause
        if (maxListHeight < 0)
        {
            maxListHeight = 0;
        }
    }

    public void listMooved(Vector2 vec)
    {
        //Avoid that the list get away from the max posible movement (keep the content and content mask together)
        if ((contentTransform.localPosition.y > maxListHeight) && (contentTransform.localPosition.y > lastListHeightAuxVec.y))
        {
            contentAuxVec.Set(contentTransform.localPosition.x, lastListHeightAuxVec.y, contentTransform.localPosition.z);
            contentTransform.localPosition = contentAuxVec;
        }
        //Avoid that the list get away from the min posible movement (keep the content and content mask together)
        else if (contentTransform.localPosition.y < minListHeight)
        {
            contentAuxVec.Set(contentTransform.localPosition.x, minListHeight, contentTransform.localPosition.z);
            contentTransform.localPosition = contentAuxVec;
        }

        lastListHeightAuxVec = contentTransform.localPosition;
    }

    //Notification called to load the list the first time
    private void AchievementListLoaded()
    {
        loadAhcievementsList();
    }

    //Notification called when achievemnts get status "completed"
    private void NewAchievementsUnlocked()
    {
        List<Achievement> newAchievemens = new List<Achievement>();
        Achievement achievement;
        bool alreadyInList = false;

        //Find new achievements
        for (int i = 0; i < achievementList.Count; i++)
        {
            achievement = achievementList[i];
            if ((achievement.State == Achievement.AchievementState.InProgress) || (achievement.State == Achievement.AchievementState.Completed))
            {
                alreadyInList = false;
                for (int j = 0; j < achievementGOList.Count; j++)
                {
                    if (achievementGOList[j].GetComponent<AchievementUI>().Achievement.id.Equals(achievement.id))
                    {
                        alreadyInList = true;
                        break;
                    }
                }

                if (!alreadyInList)
                {
                    newAchievemens.Add(achievement);
                }
            }
        }

        //Add new achievements to the list
        addAchievementsToList(newAchievemens);
    }

    //Notification call to update items when a boost is taken or when the achievement UI is opened (if its not opened, no need to update)
    private void AchievementsUpdated()
    {
        updateAchievementsInfo();
    }
}
