/*
 * Switches the scene between track editing and normal play every frame, based on a toggle flag and
 * whether the seed menu is open. Edit mode shows the editor camera, second canvas and creation
 * object, stops car spawning, clears precalculated rooms and rebuilds the seed list from the
 * TrackCreation seed. Play mode restores the first canvas and hides the editor parts.
 */
using ModTool.Interface;
using System;
using System.Linq;
using UnityEngine;

public class CreationEnabler : ModBehaviour
{
    public GameObject EditorCamera;
    public GameObject PrimaryCanvas;
    public GameObject SecondaryCanvas;

    public AllWayPoints AWP;
    public PreCalculate PreC;
    public PauseDetection SeedMenu;

    public GameObject CreationObject;
    public bool TCratorSwitch = false;

    public void CreationSwitch()
    {
        TCratorSwitch = !TCratorSwitch;
    }

    private void Update()
    {
        // Both conditions are needed, so closing the seed menu returns to play mode while the flag
        // stays set.
        if (TCratorSwitch && SeedMenu.MenuActive)
        {
            //enable edit objects
            if (CreationObject.GetComponent<TrackCreation>().PreviewBlock != null)
            {
                CreationObject.GetComponent<TrackCreation>().PreviewBlock.SetActive(true);
                PreC.Seed = CreationObject.GetComponent<TrackCreation>().CompleteSeed;
            }

            PrimaryCanvas.SetActive(false);
            SecondaryCanvas.SetActive(true);
            AWP.CanSpawnCar = false;
            PreC.SpawnedRooms.Clear();
            PreC.SpawnedRoomIds.Clear();
            EditorCamera.SetActive(true);
            CreationObject.SetActive(true);
            PreC.SeedArray = CreationObject.GetComponent<TrackCreation>().CompleteSeed.Split(' ').ToList();
            // Shift+R leaves edit mode only after a seed has been generated, and the next frame
            // takes the else branch.
            if (Input.GetKey("left shift") && Input.GetKeyDown("r") && PreC.GeneratedSeed)
            {
                CreationSwitch();
            }
        }
        else
        {
            if (CreationObject.GetComponent<TrackCreation>().PreviewBlock != null)
            {
                CreationObject.GetComponent<TrackCreation>().PreviewBlock.SetActive(false);
            }

            PrimaryCanvas.SetActive(true);
            SecondaryCanvas.SetActive(false);
            EditorCamera.SetActive(false);
            CreationObject.SetActive(false);
        }

    }
}
