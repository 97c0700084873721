/*
 * Provides a toggleable developer console that parses typed commands and runs a few game actions.
 * Shift plus backquote slides the panel in or out. Submitted text is split on spaces and passed to
 * ExecuteCommand, and the echoed command plus any returned message are appended to the output
 * label. ExecuteCommand is static and returns a message on failure and on some successes, or null
 * when there is nothing to report. The open state is a static shared by every instance.
 */
using UnityEngine;
using System;
using FENVIBEX.MoM;

/// <summary>
/// In-game command console intended for development use
/// </summary>
public class UICommandLine : MonoBehaviour
{
        private static readonly char[]  kSplitter = new char[] { ' ' };

        private static          bool    s_isOpen = false;

        [SerializeField]
        private                 TweenPosition   _tweenShowHide;
        [SerializeField]
        private                 UIInput         _input;
        [SerializeField]
        private                 UILabel         _labelOutput;


        public static bool IsOpen
        {
            get { return s_isOpen; }
        }


        private void Update( )
        {
            if ( Input.GetKey( KeyCode.LeftShift ) ||
                 Input.GetKey( KeyCode.RightShift ) )
            {
                // The toggle is ignored while the input field has focus, so typing a backquote
                // into a command does not close the console.
                if ( Input.GetKeyDown( KeyCode.BackQuote ) && 
                    _input != null &&
                    !_input.isSelected )
                {
                    if ( s_isOpen )
                    {
                        Hide( );
                    }
                    else
                    {
                        Show( );
                    }
                }
            }
        }


        public void OnSubmit()
        {
            if ( _input != null )
            {
                // Empty entries are removed, so repeated spaces do not produce blank arguments;
                // e.g. cl_showdebug followed by two spaces and 1 still gives two arguments.
                string lastOutput = ExecuteCommand( _input.value.Split( kSplitter, StringSplitOptions.RemoveEmptyEntries ) );

                if ( _labelOutput != null )
                {
                    // The raw command line is echoed before its result.
                    _labelOutput.text += ( "\r\n" + _input.value );
                }

                if ( !string.IsNullOrEmpty( lastOutput ) &&
                     _labelOutput != null )
                {
                    _labelOutput.text += ( "\r\n" + lastOutput );
                }

                _input.value = "";
            }
        }


        public void OnTweenFinished()
        {
            if ( _input != null )
            {
                // Focus changes only after the slide finishes: it is given when opening and taken
                // away when closing.
                _input.isSelected = s_isOpen;
            }
        }


        public static string ExecuteCommand( params string[] args )
        {
            if ( args == null || args.Length < 1 || string.IsNullOrEmpty( args[0] ) )
            {
                return "No command given";
            }

            int expectedArgs = 0;
            bool isInvalidArgCount = false;

            // Command names match case-insensitively; the arguments are not lowered.
            switch ( args[0].ToLower( ) )
            {
                case "cl_spawnmonster":
                    if ( GameController.CurrentPhase != GamePhase.Investigator )
                    {
                        return "This command can only be executed during the investigator phase";
                    }
                    else if ( args.Length < 2 )
                    {
                        expectedArgs = 1;
                        isInvalidArgCount = true;
                    }
                    else
                    {
                        MonsterModel model = null;
                        int id = -1;
                        // A numeric argument is looked up as a monster id and anything else as an
                        // asset name; an optional third argument is passed on to SpawnMonster.
                        if ( int.TryParse( args[1], out id ) )
                        {
                            model = MoMDBManager.CollectionManager.GetMonster( id, true );

                            if ( model == null )
                            {
                                return string.Format( "Unable to spawn monster with id {0}. Id is unknown or an insufficient number remain.", id );
                            }
                        }
                        else
                        {
                            model = MoMDBManager.CollectionManager.GetMonster( args[1], true );

                            if ( model == null )
                            {
                                return string.Format( "Unable to spawn monster with asset name {0}. Name is unknown or an insufficient number remain.", args[1] );
                            }
                        }

                        // If spawning returns null, the case falls through and the command reports
                        // nothing.
                        if ( model != null &&
                             MoM_MonsterManager.SpawnMonster( model, ( args.Length >= 3 ) ? args[2] : null ) != null )
                        {
                            return "Successfully spawned a " + model.name;
                        }
                    }
                    break;
                case "cl_save":
                    if ( GameController.CanSave )
                    {
                        GameController.Save( );
                    }
                    else
                    {
                        return "This command cannot be executed right now";
                    }
                    break;
                case "cl_printcollection":
                    if ( GameController.CurrentPhase != GamePhase.Investigator )
                    {
                        return "This command can only be executed during the investigator phase";
                    }

                    MoMDBManager.CollectionManager.PrintAvailableFeatures( );
                    break;                    
                case "cl_showdebug":
                    // A missing value reports one expected argument; a non-numeric value is
                    // ignored without a message.
                    if ( args.Length < 2 )
                    {
                        expectedArgs = 1;
                        isInvalidArgCount = true;
                        break;
                    }

                    int toggle = -1;
                    if ( !int.TryParse( args[1], out toggle ) )
                    {
                        break;
                    }

                    // Any positive number turns debug info on; zero or a negative number turns it
                    // off.
                    MoM_GameViewManager.ShowDebugInfo = ( toggle > 0 );
                    break;
                default:
                    return "Unknown command";
            }
                
            if ( isInvalidArgCount )
            {
                // args[0] is the command itself, so e.g. cl_spawnmonster on its own reports 0
                // given, expected 1.
                return string.Format( "Insufficent number of arguments provided. {0} given, expected {1}.", ( args.Length - 1 ), expectedArgs );
            }

            // Null means there is nothing to print, and OnSubmit then adds no result line.
            return null;
        }

        private void Show()
        {
            s_isOpen = true;
            _tweenShowHide.PlayForward();
        }

        private void Hide()
        {
            s_isOpen = false;
            _tweenShowHide.PlayReverse();
        }
}
