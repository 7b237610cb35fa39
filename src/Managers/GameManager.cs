using AudioGame.Audio;
using AudioGame.Environment;
using AudioGame.Extensions.Localization;
using AudioGame.Steam;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using AudioGame.Data;

namespace AudioGame.Managers
{
    [CreateAssetMenu( fileName = "GameManager", 
                      menuName = "AudioGame/ScriptableObjects/Managers/GameManager")]
    public class GameManager : ScriptableObject
    {
        /// <summary>
        /// [Debug]
        /// </summary>
        protected const string TAG = nameof(GameManager);

        /// <summary>
        /// Game state variables
        /// </summary>
        public enum GameState
        {
            /// <summary>
            /// Game not started
            /// </summary>
            NONE,

            /// <summary>
            /// Game pause state
            /// </summary>
            PAUSED,

            /// <summary>
            /// Game over
            /// </summary>
            GAMEOVER,

            /// <summary>
            /// The player is interacting with mechanisms 
            /// </summary>
            INTERACTING,

            /// <summary>
            /// The player is idle
            /// </summary>
            IDLE,
        }

        /// <summary>
        /// The state applied by ResetGameState.
        /// </summary>
        [SerializeField, Tooltip("The initial game state. That's great for testing, simulate distinct game states and to the bug on editor")]
        protected GameState initialGameState = GameState.IDLE;

        [SerializeField, HideInInspector]
        protected GameState gameState = GameState.IDLE;

        /// <summary>
        /// Stays null until UpdateSaveFilePath is called; save, load and IsLoadGame all depend on
        /// it.
        /// </summary>
        protected string saveFilePath;

        [Header("Debug")]
        [SerializeField, Tooltip("Table reference with strings for debug messages (e.g messages on Unity Console)")]
        protected LocalizedString debugLocalizedString = new LocalizedString();

        /// <summary>
        /// Gets or sets whether the explicit enable or disable the game pause
        /// </summary>
        public bool IsPauseEnabled { get; set; } = true;

        /// <summary>
        /// Get the current game state
        /// </summary>
        public GameState CurrentGameState => gameState;

        /// <summary>
        /// Get the last game state
        /// </summary>
        public GameState LastGameState => lastGameState;

        /// <summary>
        /// Check if is game over state
        /// </summary>
        public bool IsGameOver => CurrentGameState == GameState.GAMEOVER;

        /// <summary>
        /// Check if is pause state. 
        /// </summary>
        public bool IsPaused => (CurrentGameState == GameState.PAUSED && !IsGameOver);

        /// <summary>
        /// Check if is not paused is playing (For reverse left code expressiveness)
        /// </summary>
        public bool IsPlaying => !IsPaused;

        /// <summary>
        /// Check if is load game
        /// </summary>
        public bool IsLoadGame => File.Exists(saveFilePath);

        // Last game state before be updated
        protected GameState lastGameState = GameState.IDLE;

        // OnPause: Event when the state has changed and receive the action performed (PAUSE/RESUME/STOP...) 
        public UnityAction<GameState, PauseGroupsAction> OnPause;

        /// <summary>
        /// Initialize stuffs
        /// </summary>
        public virtual void Init()
        {
            ResetGameState();
        }

        /// <summary>
        /// Reset to initial game state
        /// </summary>
        public virtual void ResetGameState()
        {
            gameState = initialGameState;
        }

        /// <summary>
        /// Update game state according to 'isPlayerInteracting' boolean parameter
        /// </summary>
        /// <param name="isPlayerInteracting">Whether the player is interacting</param>
        public void UpdateGameState(bool isPlayerInteracting)
        {
            // Movement updates are ignored while paused, so lastGameState keeps the state from
            // before the pause.
            if(!IsPaused)
            {
                lastGameState = gameState;
                gameState = isPlayerInteracting ? GameState.INTERACTING : GameState.IDLE;
            }
        }

        /// <summary>
        /// Pause the game
        /// </summary>
        public virtual void Pause()
        {
            TooglePause(PauseGroupsAction.PAUSE);
        }

        /// <summary>
        /// Resume the game
        /// </summary>
        public virtual void Resume()
        {
            TooglePause(PauseGroupsAction.RESUME);
        }

        /// <summary>
        /// Toogle game state between PAUSED and current state
        /// </summary>
        public virtual void TooglePause(PauseGroupsAction actionType = PauseGroupsAction.NONE)
        {
            // When pausing is disabled, no state changes and OnPause is not raised.
            if(!IsPauseEnabled)
            {
                return;
            }

            switch(actionType)
            {
                case PauseGroupsAction.PAUSE:
                    {
                        PauseState();
                        break;
                    }

                case PauseGroupsAction.RESUME:
                    {
                        ResumeState();
                        break;
                    }

                case PauseGroupsAction.NONE:
                    {
                        // NONE is turned into the action that was actually performed, so listeners
                        // never receive NONE from here.
                        actionType = !IsPaused ? PauseState() : ResumeState();
                        break;
                    }
            }

            // Listeners are notified even for actions outside this switch, with the state left
            // unchanged.
            OnPause?.Invoke(gameState, actionType);
        }

        /// <summary>
        /// Method to close resources and kills the game
        /// </summary>
        public virtual void TriggerExit()
        {
            if(Debug.isDebugBuild)
            {
                debugLocalizedString.TableEntryReference = "QuitGame";
                debugLocalizedString.Arguments = new[] { TAG };
                debugLocalizedString.LogString();
            }

            Application.Quit(0);
        }

        public virtual bool GameOver()
        {
            // Game over is refused while paused, so a resume has to happen first.
            if(!IsPaused)
            {
                lastGameState = gameState;
                gameState = GameState.GAMEOVER;

                return true;
            }

            return false;
        }

        public void SaveGame(double playerYRotation, Vector2 playerPosition, int playerChoice, Area playerArea)
        {
            // No save is written while a rubro is pending in this area or one is chasing, so a
            // save never captures that situation.
            if(playerArea.CanSpawnRubro && !playerArea.AlreadySpawnedRubro || playerArea.IsRubroChasing())
            {
                return;
            }

            var saveData = new SaveData { playerYRotation = playerYRotation, playerChoice = playerChoice, 
                playerArea = playerArea.name, playerPosition = playerPosition };

            // Areas are collected from the grandparent of the player's area, so every area must
            // share that hierarchy.
            var areasList = playerArea.transform.parent.parent.GetComponentsInChildren<Area>();

            // Rubro spawned variables, one entry per area
            saveData.hasSpawnedRubro = new SpawnedRubro[areasList.Length];
            for(int i = 0; i < areasList.Length; i++)
            {
                saveData.hasSpawnedRubro[i].AreaName = areasList[i].name;
                saveData.hasSpawnedRubro[i].Value = areasList[i].AlreadySpawnedRubro;
            }

            // Other audio variables
            saveData.AudioParams = FMODAudioManager.GetSaveData();

            // Create file
            FileInfo file = new FileInfo(saveFilePath);
            // Creates the store directory if it is missing; this does nothing if it already
            // exists.
            file.Directory.Create();

            File.WriteAllText(file.FullName, JsonUtility.ToJson(saveData, true));
        }

        public void LoadGame(out double playerYRotation, out Vector2 playerPosition, out int playerChoice, 
            ref Area playerArea)
        {
            // Throws if no save exists, so check IsLoadGame before calling.
            var fileData = File.ReadAllText(saveFilePath);
            var loadData = JsonUtility.FromJson<SaveData>(fileData);

            // Difficulty, rotations and scene
            playerYRotation = loadData.playerYRotation;
            playerChoice = loadData.playerChoice;
            playerPosition = loadData.playerPosition;

            var areasList = playerArea.transform.parent.parent.GetComponentsInChildren<Area>();

            // Spawned rubros
            foreach(var spawn in loadData.hasSpawnedRubro)
            {
                // First throws if a saved area name is missing from the scene.
                var area = areasList.First(a => a.name.Equals(spawn.AreaName));
                area.AlreadySpawnedRubro = spawn.Value;
                area.UpdateRubroHint();
            }

            playerArea = areasList.First(a => a.name.Equals(loadData.playerArea));

            // Other variables
            FMODAudioManager.SetLoadedData(loadData.AudioParams);
        }

        /// <summary>
        /// Clean the save file
        /// </summary>
        public void CleanSaveFile()
        {
            SteamSaveFileHelper.RemoveSaveFile(saveFilePath);

            if(File.Exists(saveFilePath))
            {
                File.Delete(saveFilePath);
                Debug.LogWarning("[GameManager] Save file removed");
            }
        }

        /// <summary>
        /// Set save file path
        /// </summary>
        public void UpdateSaveFilePath(string storeId)
        {
            string filePathUrl = Application.persistentDataPath;
            // With a null storeId the file is "other/save.json"; otherwise it is "{id}/{id}.json".
            string storeDirectory = storeId ?? "other";
            string filename = storeId ?? "save";

            saveFilePath = $"{filePathUrl}/{storeDirectory}/{filename}.json";
        }

        /// <summary>
        /// Toogle pause groups. Return the action performed
        /// </summary>
        protected virtual PauseGroupsAction PauseState()
        {
            // A pause while already paused keeps the state from before the first pause, so a resume
            // gives it back.
            if(CurrentGameState != GameState.PAUSED)
            {
                lastGameState = CurrentGameState;
            }
            gameState = GameState.PAUSED;

            return PauseGroupsAction.PAUSE;
        }

        /// <summary>
        /// Resume pause groups. Return the action performed
        /// </summary>
        protected virtual PauseGroupsAction ResumeState()
        {
            // Reverse paused and last state; a resume while not paused (e.g. after game over)
            // changes nothing.
            if(CurrentGameState == GameState.PAUSED)
            {
                var tempState = lastGameState;
                // Swaps the states, so after a resume lastGameState is PAUSED.
                lastGameState = gameState;
                gameState = tempState;
            }

            return PauseGroupsAction.RESUME;
        }
    }
}
