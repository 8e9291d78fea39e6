// Star map content: a planet on each anchor with its stars and lock state; a planet tap selects its map.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LiStarMap : MonoBehaviour
{
    /// <summary>
    /// Map id of the last planet tapped; the end and pause screens read it to pick the challenge medal.
    /// </summary>
    public static int SELECTEDMAPID;

    public Action<int> OnMapSelected;
    public Action<float> OnMoveList;

    public List<Transform> lPlanetAnchors;
    public GameObject pPlanet;
    public float planetW;
    public float planetH;

    private List<Planet> lPlanets = new List<Planet>();
    private int lastUnlocked;

    /// <summary>
    /// Anchor i holds map i + 1; maps above 30 are challenges. A planet is unlocked when it is the
    /// first or the map before it has its first goal done.
    /// </summary>
    private void Awake()
    {
        bool prevDone = true;
        for (int i = 0; i < lPlanetAnchors.Count; i++)
        {
            int id = i + 1;
            GoalData goals = Gamelogic.Instance.GetMapGoals(id);

            GameObject go = Instantiate(pPlanet) as GameObject;
            go.transform.parent = lPlanetAnchors[i];
            go.transform.localPosition = Vector3.zero;
            Planet planet = go.GetComponent<Planet>();
            planet.OnTap = PlanetTapped;

            if (id > 30)
            {
                planet.SetChallangeStuff(0f, id, prevDone);
                if (goals.isFirstGoalCompletedEarlier)
                    planet.SetChallengeCompleted(false);
            }
            else
            {
                planet.SetStuff(0f, 0f, id, prevDone);
                int stars = (goals.isFirstGoalCompletedEarlier ? 1 : 0) + (goals.isSecondGoalCompletedEarlier ? 1 : 0) + (goals.isThirdGoalCompletedEarlier ? 1 : 0);
                planet.SetStars(stars, stars);
            }

            if (prevDone)
                lastUnlocked = i;
            prevDone = goals.isFirstGoalCompletedEarlier;
            lPlanets.Add(planet);
        }
    }

    private void Start()
    {
        // Scrolls the map so the furthest unlocked planet is in view.
        if (OnMoveList != null && lPlanets.Count > 1)
            OnMoveList(lastUnlocked / (float)(lPlanets.Count - 1));
    }

    public UIButton GetFirstPlanetButton()
    {
        return lPlanets[0].btn_Bgr;
    }

    /// <summary>
    /// Selects the first map as a tap on its planet would, once the map tutorial is done.
    /// </summary>
    public void ActivateFirst()
    {
        PlanetTapped(1);
    }

    private void PlanetTapped(int id)
    {
        SELECTEDMAPID = id;
        if (OnMapSelected != null)
            OnMapSelected(id);
    }
}
