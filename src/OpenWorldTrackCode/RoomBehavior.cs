/*
 * Builds a road one piece at a time. Each running piece creates the next one at its own SnapPoint,
 * links it back through PreviousRoom and usually disables itself, so the newest piece carries on.
 * A PreCalculate found in the scene holds the shared settings: either a seed list, replayed by
 * matching piece IDs, or the value RngChance that picks straight, turn or hill pieces. SpawnCount,
 * passed down the chain, makes the last pieces a fixed straight and a finish room. The last turn
 * direction, also passed along, blocks a second turn the same way until a turn the other way.
 */
using System.Collections.Generic;
using UnityEngine;
using ModTool.Interface;

public class RoomBehavior: ModBehaviour
{
    //World creation
    public GameObject SnapPoint;
    public TypeList PieceType;
    public TypeList StaticPieceType;
    public LevelTypeList EnvType;
    public StreetWidthType Streetwidth;
    private bool TryToSpawnAgain;
    public Object[] AllStraightRooms;
    public Object[] AllLeftTurns;
    public Object[] AllRightTurns;
    public Object[] AllHillRoads;
    public Object[] AllHillLeftTurns;
    public Object[] AllHillRightTurns;
    public Object[] AllCrossSections;
    public Object[] AllFinishRooms;
    public Object[] AllStartingRooms;
    public GameObject SpawnedRoom;
    public GameObject PreviousRoom;
    public GameObject NewParent;
    public PreCalculate RoomOption;
    private int RandomRoomNumber;
    public GameObject[] AllPieces;
    private int IndexRotation;
    public bool CanSpawnRoom = true;
    public bool EnteredRoom = false;
    public bool NewSpawnedRoom = false;
    public bool FindNewParent = true;
    private int SpawnCount = 0;

    public enum TypeList
    {
        StraightPiece,
        TurnLeftPiece,
        TurnRightPiece,
        SloppedPiece
    }
    public enum LevelTypeList
    {
        City,
        Town,
        Drainage,
        Beach
    }
    public enum StreetWidthType
    {
        ToNarrow,
        Narrow,
        ToMedium,
        Medium,
        Wide,
        WideToNarrow,
        Highway
    }
    private void Start()
    {
        // Every piece prefab needs a child named SnapPoint, because the next piece is placed at
        // its position and rotation.
        SnapPoint = transform.Find("SnapPoint").gameObject;

        if (PreviousRoom != null)
        {
            // Start runs after the spawning piece has set PreviousRoom, so the count continues
            // down the chain: a piece spawned from one with SpawnCount 4 gets 5, and a piece with
            // no PreviousRoom starts at 1.
            SpawnCount = PreviousRoom.GetComponent < RoomBehavior > ().SpawnCount;
        }
        SpawnCount += 1;
    }

    private void Update()
    {
        // PreCalculate is looked up once per piece and then reused on later frames.
        if(RoomOption == null)
        {
            RoomOption = (PreCalculate)FindObjectOfType(typeof(PreCalculate));
        }

            for (int i = 0; i < AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllFinishRooms.Length + AllStartingRooms.Length + AllHillRoads.Length + AllHillLeftTurns.Length + AllHillRightTurns.Length; i++)
            {
                AllPieces = new GameObject[i];
            }
            // AllPieces holds the straight, left, right, hill, hill-left, hill-right and finish
            // prefabs in that order, and the seed path below indexes into it.
            AllStraightRooms.CopyTo(AllPieces, 0);
            AllLeftTurns.CopyTo(AllPieces, AllStraightRooms.Length);
            AllRightTurns.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length);
            AllHillRoads.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length);
            AllHillLeftTurns.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllHillRoads.Length);
            AllHillRightTurns.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllHillRoads.Length + AllHillLeftTurns.Length);
            AllFinishRooms.CopyTo(AllPieces, AllStraightRooms.Length + AllLeftTurns.Length + AllRightTurns.Length + AllHillRoads.Length + AllHillLeftTurns.Length + AllHillRightTurns.Length);



            IndexRotation++;
            // One candidate is tried per frame: with 10 pieces IndexRotation runs 1 to 9, wraps to
            // 0 and repeats, so matching a seed entry can take up to a full cycle of frames.
            IndexRotation = (int)Mathf.Repeat(IndexRotation, AllPieces.Length);
            // In seed mode CanSpawnRoom is forced off, so the random branches below never run. A
            // piece is spawned only when the current candidate's GOID equals the next seed entry
            // and SpawnedRoomIds has not yet reached the seed's length. The shared
            // CurrSeedArrayIndex then moves on, so the new piece looks for the following entry.
            if (RoomOption.GenerateFromSeed)
            {
                CanSpawnRoom = false;

                if (RoomOption.CurrSeedArrayIndex < RoomOption.SeedArray.Count && AllPieces[IndexRotation].GetComponent<ObjectID>().GOID == RoomOption.SeedArray[RoomOption.CurrSeedArrayIndex] && RoomOption.SpawnedRoomIds.Count != RoomOption.SeedArray.Count)
                {
                    RoomOption.CurrSeedArrayIndex++;
                    SpawnedRoom = Instantiate(AllPieces[IndexRotation], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    GetComponent<RoomBehavior>().enabled = false;
                }
            }
        if (CanSpawnRoom)
            {
                if (PreviousRoom != null)
                {
                    // The last turn direction is carried forward: after a right turn each
                    // following piece is marked TurnRightPiece unless it is already marked
                    // TurnLeftPiece, and the same holds for left. The turn branches below refuse a
                    // turn that matches this mark.
                    if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnRightPiece && GetComponent<RoomBehavior>().PieceType != TypeList.TurnLeftPiece)
                    {
                        PieceType = TypeList.TurnRightPiece;
                    }
                    else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnLeftPiece && GetComponent<RoomBehavior>().PieceType != TypeList.TurnRightPiece)
                    {
                        PieceType = TypeList.TurnLeftPiece;
                    }
                }
            }
            // Pieces are gathered under an object named RoomParent, and a piece that has already
            // spawned its successor stops updating once it is parented.
            NewParent = GameObject.Find("RoomParent");
            if (FindNewParent)
            {
                transform.parent = NewParent.transform;
                if (transform.parent.name == "RoomParent" && NewSpawnedRoom)
                {
                    gameObject.GetComponent<RoomBehavior>().enabled = false;
                }
            }
            // Pointing both links at this piece when unset keeps the PreviousRoom lookups below
            // from working on a null reference for the first piece.
            if (PreviousRoom == null)
            {
                PreviousRoom = gameObject;
            }
            if (SpawnedRoom == null)
            {
                SpawnedRoom = gameObject;
            }

            // Near the end the count takes over. With MaxRooms 20, a non-sloped piece with
            // SpawnCount 19 or more spawns entry 7 of AllStraightRooms. The finish branch needs
            // SpawnCount 20 or more and is only reached when the first branch is not taken, such
            // as from a sloped piece.
            if (SpawnCount > RoomOption.MaxRooms - 2 && CanSpawnRoom && StaticPieceType != TypeList.SloppedPiece)
            {
                CanSpawnRoom = false;
                if (!NewSpawnedRoom)
                {
                    SpawnedRoom = Instantiate(AllStraightRooms[7], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                }
                SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
            }
            else if (SpawnCount > RoomOption.MaxRooms - 1 && CanSpawnRoom)
            {
                CanSpawnRoom = false;
                if (!NewSpawnedRoom)
                {
                    SpawnedRoom = Instantiate(AllFinishRooms[Random.Range(0, AllFinishRooms.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                }
            }


        //Room spawning
        if (StaticPieceType == TypeList.SloppedPiece)
        {
            // For sloped pieces, RngChance from 0 to 7 gives another hill road and 7 to 10 a hill
            // turn, with RandomRoomNumber choosing left (0) or right (1). A value of exactly 7
            // fits both ranges, but the hill road comes first and NewSpawnedRoom then blocks the
            // turn.
            RandomRoomNumber = Random.Range(0, 2);
            if (CanSpawnRoom)
            {
                if (RoomOption.RngChance >= 0 && RoomOption.RngChance <= 7 && !NewSpawnedRoom)
                {
                    SpawnedRoom = Instantiate(AllHillRoads[Random.Range(0, AllHillRoads.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
                    gameObject.GetComponent<RoomBehavior>().enabled = false;
                }

                // A hill left turn also needs AllLeftTurns to be non-empty, besides
                // AllHillLeftTurns.
                if (RoomOption.RngChance >= 7 && RoomOption.RngChance <= 10 && RandomRoomNumber == 0 && !NewSpawnedRoom && PieceType != TypeList.TurnLeftPiece && AllLeftTurns.Length > 0 && AllHillLeftTurns.Length > 0)
                {
                    SpawnedRoom = Instantiate(AllHillLeftTurns[Random.Range(0, AllHillLeftTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
                    gameObject.GetComponent<RoomBehavior>().enabled = false;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnLeftPiece)
                {
                    // When a left turn is refused after a previous left turn, nothing spawns this
                    // frame and TryToSpawnAgain is set. NewSpawnedRoom stays false, so the next
                    // frame draws RandomRoomNumber again.
                    TryToSpawnAgain = true;
                }
                if (RoomOption.RngChance >= 7 && RoomOption.RngChance <= 10 && RandomRoomNumber == 1 && !NewSpawnedRoom && PieceType != TypeList.TurnRightPiece && AllRightTurns.Length > 0 && AllHillRightTurns.Length > 0)
                {
                    SpawnedRoom = Instantiate(AllHillRightTurns[Random.Range(0, AllHillRightTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnRightPiece)
                {
                    TryToSpawnAgain = true;
                }
            }
        }

        if (StaticPieceType != TypeList.SloppedPiece)
        {
            // Flat pieces use the same scheme with the split at 6: 0 to 6 gives a straight and 6
            // to 10 a left or right turn, with 6 itself going to the straight.
            RandomRoomNumber = Random.Range(0, 2);
            if (CanSpawnRoom)
            {
                if (RoomOption.RngChance >= 0 && RoomOption.RngChance <= 6 && !NewSpawnedRoom)
                {
                    SpawnedRoom = Instantiate(AllStraightRooms[Random.Range(0, AllStraightRooms.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
                }

                if (RoomOption.RngChance >= 6 && RoomOption.RngChance <= 10 && RandomRoomNumber == 0 && !NewSpawnedRoom && PieceType != TypeList.TurnLeftPiece && AllLeftTurns.Length > 0)
                {
                    SpawnedRoom = Instantiate(AllLeftTurns[Random.Range(0, AllLeftTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
                    gameObject.GetComponent<RoomBehavior>().enabled = false;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnLeftPiece)
                {
                    TryToSpawnAgain = true;
                }
                if (RoomOption.RngChance >= 6 && RoomOption.RngChance <= 10 && RandomRoomNumber == 1 && !NewSpawnedRoom && PieceType != TypeList.TurnRightPiece)
                {
                    SpawnedRoom = Instantiate(AllRightTurns[Random.Range(0, AllRightTurns.Length)], SnapPoint.transform.position, SnapPoint.transform.rotation) as GameObject;
                    NewSpawnedRoom = true;
                    TryToSpawnAgain = false;
                    SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
                }
                else if (PreviousRoom.GetComponent<RoomBehavior>().PieceType == TypeList.TurnRightPiece)
                {
                    TryToSpawnAgain = true;
                }
            }

            // EnteredRoom is raised whenever the frame did not end on a refused turn, and only
            // flat pieces reach this point.
            if (TryToSpawnAgain == false)
            {
                EnteredRoom = true;
            }
        }
        if (SpawnedRoom == null)
        {
            SpawnedRoom.GetComponent<RoomBehavior>().PreviousRoom = gameObject;
        }
    }
}
