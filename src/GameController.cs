/*
 * Holds the phase state of the single running game session and drives its flow: starting a game,
 * stepping through the Setup, Investigator and Mythos phases, saving, loading, and ending or
 * quitting. Static accessors forward to the live singleton and fall back to neutral values when
 * none exists, so callers need no null checks. StartGame runs a coroutine that prepares item and
 * monster collections, audio and scenario rules, then either loads a save or opens the chronicle
 * log. After that, EndCurrentPhase or LoadPhase advance the turn loop, and saves only take effect
 * during the Investigator phase. Update counts down an input delay and periodically forces garbage
 * collection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using FENVIBEX.MoM;

public class GameController : SingletonBehaviour<GameController>
{
    /// <summary>
    /// Raised by EndCurrentPhase with the phase just entered, after that transition's round, save
    /// and manager calls are done.
    /// </summary>
    public delegate void PhaseChangedDelegate( GamePhase newPhase );
    public event PhaseChangedDelegate PhaseChanged;

    // Simple instance provider
    public new static GameController Instance { get { return s_instance as GameController; } }

    // 
    // Private Properties
    //
    private GamePhase _curPhase;
    private LocalizationPacket _curObjective;
    private bool _isGameOver;
    
    // Victory!
    private bool _isWinEnabled       = false;
    private Cutscene _curWinCutscene;

    // Avoid input before Gather Investigators finished adding
    // any selected investigators
    private float   _curInputDelay = 0.0f;
    /// <summary>
    /// Upper bound for InputDelay; larger requested delays are clamped to this value.
    /// </summary>
    private const   float kMaxInputDelayInSeconds = 2.0f;

    // Update GC
    private float   _timeLastGC = 0.0f;
    /// <summary>
    /// Seconds between forced garbage collections, counted in Update.
    /// </summary>
    private const   float kMaxGCDelayInSeconds = 300.0f;

    // Victory
    public static bool IsWinEnabled
    {
        get
        {
            GameController gameController = s_instance as GameController;
            return ( gameController != null &&
                     gameController._isWinEnabled );
        }
        // Setting the flag also passes it to the in-game menu together with the cutscene stored at
        // that moment, so the win cutscene should be assigned before enabling; with no instance
        // the value is dropped.
        set
        {
            GameController gameController = s_instance as GameController;
            if ( gameController != null )
            {
                gameController._isWinEnabled = value;
                MoM_InGameMenuManager.EnableWinCondition( value, gameController._curWinCutscene );
            }
        }
    }

    public static Cutscene CurrentWinCutscene
    {
        get
        {
            GameController gameController = s_instance as GameController;
            return ( gameController != null ) ? gameController._curWinCutscene : Cutscene.INVALID;
        }
        set
        {
            GameController gameController = s_instance as GameController;
            if ( gameController != null )
            {
                gameController._curWinCutscene = value;
            }
        }
    }

    // Phase Agnostic Defaults
    public static float InputDelay
    {
        get 
        {
            GameController gameController = s_instance as GameController;
            return ( gameController != null ) ? 
                gameController._curInputDelay : 0.0f;
        }
        set
        {
            GameController gameController = s_instance as GameController;
            if ( gameController != null )
            {
                // Clamped, e.g. a request of 5 becomes 2 seconds; Update then counts it back down
                // to zero.
                gameController._curInputDelay = Mathf.Min( value, kMaxInputDelayInSeconds );
            }
        }
    }

    public static bool IsGameOver 
    { 
        get
        {
            GameController gameController = s_instance as GameController;
            // With no controller present the game counts as over.
            return ( gameController != null ) ? gameController._isGameOver : true;
        }
    }

    public static GamePhase CurrentPhase
    {
        get
        {
            GameController gameController = s_instance as GameController;
            return ( gameController != null ) ? gameController._curPhase : GamePhase.Invalid;
        }
    }

    public static LocalizationPacket CurrentObjective
    {
        get
        {
            GameController gameController = s_instance as GameController;
            return ( gameController != null ) ? gameController._curObjective : null;
        }
        set
        {
            GameController gameController = s_instance as GameController;
            // Compared by reference, so the menu is notified only when a different packet object
            // is assigned; reassigning the same object does nothing.
            if ( gameController != null && ReferenceEquals( gameController._curObjective, value ) == false )
            {
                gameController._curObjective = value;
                MoM_InGameMenuManager.ChangeObjective( value );
            }
        }
    }

    public static bool CanSave
    {
        get
        {
            GameController gameController = s_instance as GameController;

            // Saving needs a controller, no open message, and the Investigator phase, which is the
            // same phase ImplSave checks.
            return ( gameController != null &&
                    !MoM_Globals.IsShowingMessage &&
                    gameController._curPhase == GamePhase.Investigator );
        }
    }


    // 
    // Events
    // 

    // STEP ONE
    private IEnumerator Start()
    {      
        // Prepare to Start Game
        _curPhase = GamePhase.Setup;

        // The session begins in Setup; the first EndCurrentPhase moves it to Investigator.
        yield break;
    }

    // 
    // Static Methods
    // 

    public static void EndCurrentPhase( bool autosave = true )
    {
        GameController gameController = s_instance as GameController;
        if ( gameController != null )
        {
            gameController.ImplEndCurrentPhase( autosave );
        }
    }

    public static void StartGame()
    {
        GameController gameController = s_instance as GameController;
        if ( gameController != null )
        {
            // Runs on the instance so the startup steps can wait across frames.
            gameController.StartCoroutine( gameController.CoroutineStartGame() );
        }
    }

    public static void EndGame( bool isVictory, Cutscene cutscene )
    {
        GameController gameController = s_instance as GameController;
        if ( gameController != null )
        {
            gameController.ImplEndGame( isVictory, cutscene );
        }
    }

    public static void QuitToTitlescreen( bool save )
    {
        GameController gameController = s_instance as GameController;
        if ( gameController != null )
        {
            gameController.ImplQuitToTitlescreen( save );
        }
    }

    public static bool InputEnabled
    {
        get
        {
            // Input is blocked while a message is showing, or while the monster or item menu is
            // visible with an item selected.
            return ( !MoM_Globals.IsShowingMessage &&
                     !( MoM_MenuViewManager<MoM_NodeMonster>.IsVisible && MoM_MenuViewManager<MoM_NodeMonster>.IsItemSelected ) &&
                     !( MoM_MenuViewManager<MoM_NodeItem>.IsVisible && MoM_MenuViewManager<MoM_NodeItem>.IsItemSelected ) );
        }
    }
       
    public static void LoadPhase( GamePhase phase )
    {
        GameController gameController = s_instance as GameController;
        if ( gameController != null )
        {
            gameController.ImplForceNewPhase( phase );
        }
    }

    public static void Save()
    {
        GameController gameController = s_instance as GameController;
        if ( gameController != null )
        {
            gameController.ImplSave();
        }
    }

    public void Load()
    {
        // Although this is an instance method, it still acts on the singleton like the static
        // entry points.
        GameController gameController = s_instance as GameController;
        if ( gameController != null )
        {
            gameController.ImplLoad();
        }
    }

    private void ImplSave()
    {
        // Saves requested outside the Investigator phase are skipped without notice; this also
        // applies to autosaves and quit-with-save.
        if ( _curPhase != GamePhase.Investigator )
        {
            return;
        }

        // Game data is saved before the serializer runs.
        GameData.SaveGameData();
        GameSerializer.Save();
    }

    private void ImplLoad()
    {
        // Any open message is hidden before the serializer restores the game.
        MessageViewManager.Hide();
        GameSerializer.Load();
    }
        
    //
    // Instance Methods
    //    

    protected override void Initialize()
    {
    }
    
    private IEnumerator CoroutineStartGame()
    {          
        // Initialize DB 
        InitializeCollections();

        // Play audio of game view
        FENVIBEX.Common.AudioController.PlayAmbient( LoopID.Ambient_GameViewAtmosphere, false );
        StartCoroutine( CoroutineAmbientAudioCheck() );

        // Set Game Scenario
        MoM_MythosManager.SetScenario( GameData.Scenario );
        
        // Optimize Unloading and Garbage Collection 
        var delayUnload = new WaitForSeconds( 0.1f );        
        // Short waits on either side of the unload and collection put a gap before and after
        // freeing unused assets.
        yield return delayUnload;
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return delayUnload;
        
        // Set Tint State.
        MoM_TintManager.SetTint( true );

        bool isSavedGame = GameData.IsSavedGame;
        // A new game starts its scenario rules here; a saved game instead loads after a one-frame
        // wait.
        if ( !isSavedGame )
        {
            // Scenario Rules
            MoM_ScenarioController.StartScenario();
        }

        yield return null;

        // A saved game is restored by loading. A new game instead shows the Setup phase label and
        // opens the chronicle log, passing false as the saved-game flag because this branch is
        // only reached for new games.
        if ( isSavedGame )
        {
            ImplLoad();
        }
        // Setup Game Phase Label in Non-Debug Games
        // Setup Chronicle Log to Stream
        else
        {        
            MoM_GameViewManager.SetPhaseLabel( _curPhase );

            MasterMessageCache.OpenLogStream( MasterMessageCache.kFilePath, isSavedGame );
            MasterMessageCache.IsLogStreamOpen = true;
        }
    }

    /// <summary>
    /// Resets the collection, then marks blacklisted, reserved and already-placed items as used so
    /// they cannot be drawn. Debug games generate starting items from the current investigators,
    /// and new games spawn each generated item that still has a free copy. Reserved monsters are
    /// marked used last. Null lists and null entries are skipped.
    /// </summary>
    private void InitializeCollections()
    {
        MoMDBManager.CollectionManager.Reset();

        Scenario scenario = GameData.Scenario;
        if ( scenario.BlacklistedItems != null )
        {
            foreach ( ItemModel model in scenario.BlacklistedItems )
            {
                if ( model != null )
                {
                    MoMDBManager.CollectionManager.Use( model );
                }
            }
        }

        if ( scenario.ReservedItems != null )
        {
            foreach ( ItemModel model in scenario.ReservedItems )
            {
                if ( model != null )
                {
                    MoMDBManager.CollectionManager.Use( model );
                }
            }
        }


        if ( scenario.InitialItemsAlreadyInScene != null )
        {
            foreach ( ItemModel model in scenario.InitialItemsAlreadyInScene )
            {
                if ( model != null )
                {
                    MoMDBManager.CollectionManager.Use( model );
                }
            }
        }

        if ( GameData.IsDebugGame )
        {
            scenario.GenerateStartingItems( MoM_InvestigatorManager.Investigators );
        }
        
        // Item generation is skipped for saved games
        if ( !GameData.IsSavedGame )
        {            
            if ( scenario.GeneratedStartingItems != null )
            {
                foreach ( ItemModel model in scenario.GeneratedStartingItems )
                {
                    // An item is spawned only while the collection still reports a free copy, so a
                    // generated item whose copies were all marked used above is skipped.
                    if ( model != null &&
                        MoMDBManager.CollectionManager.GetAvailableCount( model ) > 0 )
                    {
                        MoM_ItemManager.SpawnItem( model );
                    }
                }
            }
            else
            {
                Debug.LogWarning( "No starting items found." );
            }
        }        

        // Remove reserved Monsters before shuffling runs in a saved game
        if ( scenario.ReservedMonsters != null )
        {
            foreach ( MonsterModel model in scenario.ReservedMonsters )
            {
                if ( model != null )
                {
                    MoMDBManager.CollectionManager.Use( model );
                }
            }
        }
    }

    // Begins a new, randomly generated game
    private void ImplStartGame()
    {
        // Scenario Rules
        MoM_ScenarioController.StartScenario();
        
        // Set Tint
        MoM_TintManager.SetTint( true );      
    }

    // 
    // Game End State
    //

    private void ImplEndGame( bool isVictory , Cutscene cutscene )
    {
        // Setting this also ends the ambient audio check loop at its next two-second tick.
        _isGameOver = true;        
        
        // The collection is reset and the saved game cleared before the level loader takes over,
        // so a finished game cannot be resumed.
        MoMDBManager.CollectionManager.Reset();

        // Clear Saved Game Data
        GameData.ClearSavedGameData();

        MoM_LevelLoader.EndGame( cutscene );
    }

    private void ImplQuitToTitlescreen( bool save )
    {
        // The save only takes effect if the game is in the Investigator phase.
        if ( save )
        {
            ImplSave();
        }

        MoMDBManager.CollectionManager.Reset();

        MoM_LevelLoader.QuitToTitlescreen();
    }

    // 
    // Game Flow Implementation
    // 

    // Game View has three core Phases, Investigator, Mythos, and Other
    private void ImplEndCurrentPhase( bool autosave )
    {
        // Each case advances the turn loop one step: Setup leads to Investigator, after which
        // Investigator and Mythos alternate. Any other phase returns without raising PhaseChanged.
        switch ( _curPhase )
        {
        case GamePhase.Setup:
            // Begin the Game Turn Loop (Investigator-Mythos)
            _curPhase = GamePhase.Investigator;

            // Round Data
            GameData.SetRound( 1, true );

            // Save
            if ( autosave )
            {
                // The phase is already Investigator at this point, so ImplSave's phase check
                // passes and the opening round is saved.
                ImplSave();
            }
            break;
        case GamePhase.Investigator:           
            // The save happens before switching to Mythos; after the switch ImplSave would skip
            // it.
            if ( autosave )
            {
                ImplSave();
            }

            _curPhase = GamePhase.Mythos;
            MoM_MythosManager.EndInvestigatorPhase();
            break;
        case GamePhase.Mythos:
            // If the mythos events reported an error, the phase stays Mythos and no event is
            // raised.
            if ( FENVIBEX.MoM.Actions.ExecuteMythosEvents.DidErrorOccur() )
            {
                return;
            }

            MoM_Globals.IsHorrorStep = false;

            // Ending Mythos begins a new round: round and aggression each rise by one, e.g. round
            // 3 becomes 4, and room tiles and rooms are cleared before the autosave.
            MoM_MythosManager.EndMythosPhase();
            // Swap to Investigator Phase
            _curPhase = GamePhase.Investigator;
     
            // Update Round Count
            GameData.SetRound( GameData.Round + 1, true );

            // Update Aggression Count
            ++GameData.Aggression;

            // Remove Room Tiles
            MoM_MapTileManager.ClearTiles( true );
            MoM_RoomManager.ClearRooms( true );

            if ( autosave )
            {
                ImplSave();
            }
            break;
        default:
            return;
        }        
        
        // Subscribers receive the phase that was just entered.
        if ( PhaseChanged != null )
        {
            PhaseChanged( _curPhase );
        }
    }

    private void ImplForceNewPhase( GamePhase newPhase )
    {
        if ( _curPhase == newPhase )
        {
            // No-op, stay calm my friend
            return;
        }

        // Jumps straight to a phase, running only the manager call needed to close the phase being
        // left; Setup and unknown phases are refused. Unlike ImplEndCurrentPhase, this changes no
        // round, saves nothing and raises no PhaseChanged event.
        switch ( newPhase )
        {
        case GamePhase.Setup:
            // Error Case, shouldn't be forcing to this one
            return;
        case GamePhase.Investigator:            
            // Returning to Investigator clears the horror step and turns the tint on.
            MoM_Globals.IsHorrorStep = false;

            MoM_TintManager.SetTint( true );

            if ( _curPhase == GamePhase.Mythos )
            {
                MoM_MythosManager.EndMythosPhase();
            }
            break;
        case GamePhase.Mythos:
            MoM_TintManager.SetTint( false );

            if ( _curPhase == GamePhase.Investigator )
            {
                MoM_MythosManager.EndInvestigatorPhase();
            }
            break;
        default:
            return;
        }

        // Swap Phases
        _curPhase = newPhase;
        // The label is refreshed, and the tint is on for any phase other than Mythos.
        MoM_GameViewManager.SetPhaseLabel( _curPhase );

        // Set Tint
        MoM_TintManager.SetTint( ( _curPhase != GamePhase.Mythos ) );
    }                

    /// <summary>
    /// Every two seconds, restarts the ambient loop if background audio is neither playing nor
    /// looping; stops once the game is over.
    /// </summary>
    private IEnumerator CoroutineAmbientAudioCheck()
    {
        var audioCheckDuration = new WaitForSeconds( 2.0f );

        while ( !_isGameOver )
        {
            if ( !AudioController.IsBGPlaying &&
                !AudioController.IsBGLooping )
            {
                AudioController.PlayAmbient( LoopID.Ambient_GameViewAtmosphere, false );
            }

            yield return audioCheckDuration;
        }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        if ( _curInputDelay > 0.0f )
        {
            // Counts the input delay down, never going below zero.
            _curInputDelay = Mathf.Max( ( _curInputDelay - deltaTime ), 0.0f );
        }

        _timeLastGC += deltaTime;

        // A collection due after 300 seconds waits while an input delay is active. The timer keeps
        // growing meanwhile, so the collection runs on the first frame the delay reaches zero.
        if ( ( _timeLastGC >= kMaxGCDelayInSeconds ) &&
             ( _curInputDelay <= 0.0f ) )
        {
            System.GC.Collect();
            _timeLastGC = 0.0f;
        }
    }
}
