/*
 * Records the player's car as timestamped position and rotation frames and plays a stored lap back
 * on a ghost car, both driven from Tick on TickingMachine's fixed tick and both held while paused.
 * StartRecording begins filling playerRecList until StopRecording or the lap-time cap;
 * SaveBestRecordFromThatTrackToLevelParameters stores it on the selected variant,
 * LoadBestRecordOnThatTrack brings a stored record into GhostPlayList, and SwitchList moves the
 * fresh recording there instead. StartPlaying then spawns or resets the ghost, and Tick
 * interpolates it between the frames around the playback timer, looping the lap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class CarsRecorder : MonoBehaviour
{
    public bool isRecording = false;
    public bool isPlaying = false;
    private bool isInGame = false;

    [Header("Samo sie wypelni:")]
    public Transform CarToRecord;       // Prefab samochodu, na podstawie którego będzie nagrywany ghost
    public Transform[] CarToRecordWheels;   //Rozmieszczenie kół
    public int RecordedCarPrefabNr;
    public string RecordedCarName;
    public int PlayedCarPrefabNr;
    public string PlayedCarName;
    public CarController CarToRecordController; // Kontroller samochodu, na podstawie którego będzie nagrywany ghost


    /// <summary>
    /// Frames of the current recording; emptied by SwitchList or when a run reaches
    /// MaxRecordedLapTime.
    /// </summary>
    [HideInInspector] public List<CarRecordFrame> playerRecList;
    /// <summary>
    /// Frames the ghost follows; replaced by a load or by SwitchList.
    /// </summary>
    List<CarRecordFrame> GhostPlayList;

    private GameState gameState;

    [HideInInspector]
    public float MaxRecordedLapTime = 300f;

    public GameObject GhostCar;       // Obiekt ducha samochodu
    Transform GhostCarTrans;
    GhostController GhostCarController;

    // prywatne czasy
    float CurrentLapTime;           // Miernik czasu jazdy w sekundach
    bool isPause = false;           // Pauza w Grze

    float _lastSnapshotTime;
    /// <summary>
    /// Minimum gap between frames. Example: with 0.02 s ticks a frame is taken at 0.08, 0.16 and so
    /// on, each fourth tick, since the gap must exceed 0.0625.
    /// </summary>
    const float SNAPSHOT_INTERVAL = 0.0625f;

    public int TrackRecorderID;
    public int VariantRecorderID;

    [HideInInspector]
    public int StartPlayFrame;        // Index ramki (w tablicy danych GhostData.RecordedTab[]), od której zaczyna się odtwarzanie nagrania samochodu ghosta
    [HideInInspector]
    public int StopPlayFrame;         // Index ramki (w tablicy danych GhostData.RecordedTab[]), w której kończy się odtwarzanie nagrania samochodu ghosta

    GameObject GhostPrefab;

    int ghostCarID;

    /// <summary>
    /// Counts frames since playback began without wrapping: the frame index is its remainder by the
    /// list length and the lap number its quotient.
    /// </summary>
    int PlayerFrameIterator;

    /// <summary>
    /// Needs a TrackLogic object with a GameState; the track and variant indexes are read once
    /// here.
    /// </summary>
    private void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        gameState.RegisterCarRecorder(this);
        playerRecList = new List<CarRecordFrame>();
        GhostPlayList = new List<CarRecordFrame>();
        TrackRecorderID = gameState.CurrentTrackIndex;
        VariantRecorderID = gameState.CurrentTrackVariantIndex;
    }

    /// <summary>
    /// Tick is hooked to FixedTick, so recording and playback advance by the deltaTime that event
    /// passes.
    /// </summary>
    private void Start()
    {
        isInGame = true;
        SGP.TickingMachine.OnPauseGame += OnPauseGame;
        SGP.TickingMachine.OnResumeGame += OnResumeGame;
        SGP.TickingMachine.FixedTick += Tick;
    }

    void OnPauseGame(float deltaTime)
    {
        isPause = true;
    }

    void OnResumeGame(float deltaTime) {
        isPause = false;
    }

    /// <summary>
    /// Unhooks the handlers so the static events stop calling into a destroyed recorder.
    /// </summary>
    void OnDestroy()
    {
        isInGame = false;
        SGP.TickingMachine.OnPauseGame -= OnPauseGame;
        SGP.TickingMachine.OnResumeGame -= OnResumeGame;
        SGP.TickingMachine.Tick -= Tick;
        SGP.TickingMachine.FixedTick -= Tick;
    }


    // LOAD AND SAVE RECORD DATA
    /// <summary>
    /// SaveBestRecordFromThisTrack
    /// </summary>
    public void SaveBestRecordFromThatTrackToLevelParameters()
    {
        CarRecordData data = new CarRecordData() { BestLapTime = 6000f, CarPrefabNr = 0 };
        data.BestLapTime = MaxRecordedLapTime;
        data.CarPrefabNr = RecordedCarPrefabNr;
        data.CarName = RecordedCarName;
        data.RecordedTab = LevelParameters.DeepCopyTab(playerRecList.ToArray());
        // Stored under the last selected global variant ID, not under TrackRecorderID or
        // VariantRecorderID; the best time comes from MaxRecordedLapTime, not from a lap time
        // passed in.
        LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).GhostRecordData = data;
    }

    /// <summary>
    /// LoadBestRecordFromThisTrack
    /// </summary>
    public void LoadBestRecordOnThatTrack()
    {
        CarRecordData data = new CarRecordData() { BestLapTime = 6000f, CarPrefabNr = 0 };

        // With no stored record this does nothing, leaving the cap and the play list unchanged.
        if (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).GhostRecordData != null)
        {
            data = LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).GhostRecordData;
            // Czas
            MaxRecordedLapTime = data.BestLapTime;
            GhostPlayList.Clear();
            GhostPlayList = LevelParameters.DeepCopyTabToList(data.RecordedTab);
            PlayedCarPrefabNr = data.CarPrefabNr;
            PlayedCarName = data.CarName;
        }
    }

    /// <summary>
    /// Hands the just-recorded run and its car to playback and empties the recording list for the
    /// next run; the copy has to come before the Clear.
    /// </summary>
    public void SwitchList() {
        PlayedCarPrefabNr = RecordedCarPrefabNr;
        PlayedCarName = RecordedCarName;
        GhostPlayList.Clear();
        GhostPlayList.AddRange(LevelParameters.DeepCopyList(playerRecList));
        playerRecList.Clear();
    }

    #region RECORDING

    public void StartRecording()

    {

        Debug.Log("Start Recording");
        if (!isRecording)
        {
            if(!CarToRecord)
            {
                Debug.Log("nie mam auta znajdę auto do nagrywania");
                // Takes the car whose owner is 0; with several such cars the last one in CarsList
                // wins.
                for (int i = 0; i < gameState.CarsList.Count; i++)
                {
                    if (gameState.CarsList[i].CarOwner == 0) // player
                    {
                        CarToRecord = gameState.CarsList[i].Car.transform;
                    }
                }
                
            }

            // Controller, name, prefab number and the four wheel transforms are looked up only
            // once; the prefab number comes from tuning entry 0, not from the found car.
            if (!CarToRecordController)
            {
                Debug.Log("auto które mam nie ma kontrolera znajdę kontroler");
                CarToRecordController = CarToRecord.GetComponent<CarController>();
                RecordedCarName = CarToRecordController.CarName;
                RecordedCarPrefabNr = LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab;
                CarToRecordWheels = new Transform[4];
                CarToRecordWheels[0] = CarToRecordController.m_WheelColliders[0].transform;
                CarToRecordWheels[1] = CarToRecordController.m_WheelColliders[1].transform;
                CarToRecordWheels[2] = CarToRecordController.m_WheelColliders[2].transform;
                CarToRecordWheels[3] = CarToRecordController.m_WheelColliders[3].transform;
            }
            // The lap clock and the snapshot clock restart, but frames already in playerRecList
            // stay unless SwitchList or the cap cleared them.
            isRecording = true;
            CurrentLapTime = 0.0f;
            _lastSnapshotTime = 0;
            Debug.Log("Nagrywam auto ID = " + RecordedCarPrefabNr);
        }
    }

    /// <summary>
    /// Metoda zatrzymująca nagrywanie danych ghost do listy
    /// </summary>
    /// <param name="LapTime">Czas przejazdu, z którym wywoływane jest ścięcie nagrywania</param>
    public void StopRecording(float LapTime)
    {
        Debug.Log("STOP Recording");
        // Only clears the flag; the frames stay in playerRecList for saving or SwitchList.
        if (isRecording)
        {
            isRecording = false;
        }
    }

    #endregion

    #region PLAYING
    public void StartPlaying()

    {

        Debug.Log("Start Playing");
        if (!isPlaying)
        {
            // Playback needs both a stored record for the selected variant and a non-empty play
            // list; otherwise it only logs.
            if (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).GhostRecordData == null)
            {
                Debug.Log("nie ma dotychczasowych rekordów");
            }
            else
            {

                Debug.Log("Jest lista zapisów dlatego toru");
                if (GhostPlayList.Count == 0)
                {
                    Debug.Log("ej no lista odtwarzania jest pusta");
                }
                else
                {
                    //Tworzymy lub Resetujemy Ducha
                    if (!GhostCar || GhostCarController.CarPrefabID != PlayedCarPrefabNr)
                    {
                        // A ghost is rebuilt when none exists or its prefab differs from the
                        // played car; otherwise the existing one is moved to the first frame.
                        CreateGhostCar();
                    }
                    else
                    {
                        GhostCarTrans = GhostCar.transform;
                        GhostCarTrans.position = GhostPlayList[0].position;
                        GhostCarTrans.rotation = GhostPlayList[0].rotation;
                    }
                    GhostCar.SetActive(true);
                    isPlaying = true;
                    PlayerFrameIterator = 0;
                    _playerFrameTimer = 0;
                }


            }

        }
    }
    #endregion

    void CreateGhostCar()
    {

        GhostPrefab = LevelParameters.instance.GhostPrefabsTab[PlayedCarPrefabNr];
        Debug.Log(string.Format("Tworzę ducha z listy o ID = {0}",PlayedCarPrefabNr));
        // A missing ghost prefab falls back to entry 0.
        if (GhostPrefab == null)
            GhostPrefab = LevelParameters.instance.GhostPrefabsTab[0];
        if(GhostCar != null)
        {
            Destroy(GhostCar);
        }
        GhostCar = Instantiate(GhostPrefab, GhostPlayList[0].position, GhostPlayList[0].rotation);
        GhostCarController = GhostCar.GetComponent<GhostController>();
        GhostCarTrans = GhostCar.transform;
    }
    /// <summary>
    /// Stops the ghost where it is; it stays active at its last pose.
    /// </summary>
    public void StopPlaying()
    {
        if (isPlaying)
        {
            isPlaying = false;
        }
    }
    /// <summary>
    /// Playback time within the current lap, compared with frame timestamps.
    /// </summary>
    float _playerFrameTimer;
    void Tick(float deltaTime)
    {
        // RECORDING
        if (isRecording)
        {
            // Once the lap clock reaches the cap the run is dropped rather than kept partial.
            if (MaxRecordedLapTime > CurrentLapTime)
            {
                if (!isPause)
                {

                    CurrentLapTime += deltaTime;

                    if (CurrentLapTime - _lastSnapshotTime > SNAPSHOT_INTERVAL)
                    {
                        playerRecList.Add(new CarRecordFrame()
                        {
                            position = CarToRecord.position,
                            rotation = CarToRecord.rotation,
                            lapProgress = CarToRecordController.ProgressTracker.LapProgress,
                            timeStamp = CurrentLapTime
                        });
                        _lastSnapshotTime = CurrentLapTime;
                    }
                }
            }
            else
            {
                playerRecList.Clear();
                isRecording = false;
            }
        }

        // PLAYING
        if (isPlaying && !isPause)
        {
            _playerFrameTimer += deltaTime;
            CarRecordFrame lastFrame = GhostPlayList[PlayerFrameIterator % GhostPlayList.Count];
            // At the last frame of the list the next frame wraps to frame 0.
            CarRecordFrame nextFrame = GhostPlayList[(PlayerFrameIterator + 1) % GhostPlayList.Count];

            // Steps one frame and reports whether it stayed in the same lap. Example: with 100
            // frames, going from 98 to 99 returns true, and from 99 to 100 returns false because
            // the quotient changes from 0 to 1.
            bool IncreaseFrame()
            {
                int lapNoBefore = PlayerFrameIterator / GhostPlayList.Count;
                PlayerFrameIterator++;
                lastFrame = GhostPlayList[PlayerFrameIterator % GhostPlayList.Count];
                nextFrame = GhostPlayList[(PlayerFrameIterator + 1) % GhostPlayList.Count];
                
                return lapNoBefore == PlayerFrameIterator / GhostPlayList.Count;
            }

            // Catches up over as many frames as the timer has passed, so a long tick skips frames
            // instead of lagging.
            while (_playerFrameTimer > nextFrame.timeStamp)
            {
                if (!IncreaseFrame())
                {
                    // The timer starts the next lap with the timestamps, less the lap just played.
                    _playerFrameTimer -= GhostPlayList[GhostPlayList.Count - 1].timeStamp;
                    break;
                }
            }
            // Fraction of the way between the two frames. Example: frames at 0.08 and 0.16 with
            // the timer at 0.10 give 0.02 / 0.08 = 0.25.
            float normalizedTime = _playerFrameTimer - lastFrame.timeStamp;
            float frameDurationTime = nextFrame.timeStamp - lastFrame.timeStamp;
            GhostCarTrans.position = Vector3.Lerp(lastFrame.position, nextFrame.position, normalizedTime / frameDurationTime);
            GhostCarTrans.rotation = Quaternion.Lerp(lastFrame.rotation, nextFrame.rotation, normalizedTime / frameDurationTime);
        }
    }
}
