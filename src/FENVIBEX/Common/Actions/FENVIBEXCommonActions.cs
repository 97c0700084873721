/*
 * Defines PlayMaker state actions grouped under the "FENVIBEX Common" category. Several are empty
 * subclasses of PlayMaker's own actions. The rest read and write FSM variables, send events,
 * restart or wait on other FSMs, and move the camera. Actions that complete at once call Finish
 * inside OnEnter, Delay and WaitForFSM poll in OnUpdate, and the camera actions finish from a
 * callback once the move ends. FocusCameraBase holds the shared duration check and the
 * snap-or-animate choice, and each of its two subclasses reduces its inputs to one average point
 * before calling it.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.Common.Actions
{
    /// <summary>
    /// Subclasses with empty bodies exist only to list PlayMaker's built-in actions under the
    /// "FENVIBEX Common" category.
    /// </summary>
    [ActionCategory("FENVIBEX Common")]
    [Tooltip("Checks if all of the given flags are true")]
    public class BoolAllTrue : HutongGames.PlayMaker.Actions.BoolAllTrue
    {

        /// <summary>
        /// Explicit empty constructor; every behaviour comes from the PlayMaker base action.
        /// </summary>
        public BoolAllTrue()
        {
        }
    }
    
    /// <summary>
    /// Completes on entry with no wait, so the owning state can move on during the same update.
    /// </summary>
    [ActionCategory("FENVIBEX Common")]
    public class DebugLog : FsmStateAction
    {
        
        public FsmString Message;
        
        public override void Reset()
        {
            this.Message = null;
            base.Reset();
        }
        
        public override void OnEnter()
        {
            this.Finish();
        }
    }

    /// <summary>
    /// Holds the state for a number of seconds by scheduling a FINISHED event and polling for it
    /// each frame.
    /// </summary>
    [ActionCategory("FENVIBEX Common")]
    public class Delay : FsmStateAction
    {
        [Tooltip("Delay in seconds")] 
        public FsmFloat Seconds;
        
        private DelayedEvent _delayedEvent;

        public override void Reset()
        {
            Seconds = null;

            _delayedEvent = null;
        }

        public override void OnEnter()
        {
            // A missing Seconds variable counts as zero, so the FINISHED event is scheduled with
            // no delay.
            float seconds = (Seconds != null) ? Seconds.Value : 0;

            // The same wait is added to GameController.InputDelay before scheduling, so both use
            // the identical seconds value.
            GameController.InputDelay += seconds;
            _delayedEvent = base.Fsm.DelayedEvent(FsmEvent.GetFsmEvent("FINISHED"), seconds);
        }

        public override void OnUpdate()
        {
            // Finish is only called once the scheduled event has been sent, which ties completion
            // to the FSM's own timer.
            if (DelayedEvent.WasSent(_delayedEvent))
            {
                Finish();
            }
        }
    }
    
    /// <summary>
    /// Sends the event named by EventName to Target, and completes on entry whether or not anything
    /// was sent.
    /// </summary>
    [ActionCategory("FENVIBEX Common")]
    public class ExecuteEvent : FsmStateAction
    {
        [RequiredField]
        public FsmEventTarget Target;
        
        [UIHint(UIHint.FsmEvent)]
        [RequiredField]
        public FsmString EventName;

        public override void Reset()
        {
            Target = null;
            EventName = null;
        }

        public override void OnEnter()
        {
            // Both fields must be set for an event to go out, but the action finishes either way.
            if (this.Target != null && this.EventName != null)
            {
                base.Fsm.Event(Target, EventName.Value);
            }
            base.Finish();
        }
    }
    
    [ActionCategory("FENVIBEX Common")]
    public class FinishFSM : HutongGames.PlayMaker.Actions.FinishFSM
    {
        public FinishFSM()
        {
        }
    }

    /// <summary>
    /// Shared base for camera actions. It validates Duration and either animates or snaps the
    /// camera, and it finishes the action once the camera is in place.
    /// </summary>
    public abstract class FocusCameraBase : FsmStateAction
    {
        [Tooltip("The duration of the move animation")]
        public float Duration = 1.5f;
        
        public override string ErrorCheck()
        {
            // Zero is allowed and means snap; the editor flags only negative values.
            if (Duration < 0)
            {
                return "Negative durations are not allowed.";
            }
            return base.ErrorCheck();
        }
        
        protected void FocusCamera(Vector3 worldPosition)
        {
            // Positive durations animate and rely on the callback to finish. Any other value,
            // including a negative one that got past ErrorCheck, snaps and finishes in the same
            // call.
            if (Duration > 0)
            {
                CameraController.MoveCameraTo(worldPosition, Duration, OnCameraMoveFinish);
            }
            else
            {
                CameraController.SnapCameraTo(worldPosition);
                OnCameraMoveFinish();
            }
        }
        
        /// <summary>
        /// Same branching as the overload above, with the zoom percentage passed through to the
        /// camera controller.
        /// </summary>
        protected void FocusCamera(Vector3 worldPosition, float zoomPercentage)
        {
            if (Duration > 0)
            {
                CameraController.MoveCameraTo(worldPosition, Duration, zoomPercentage, OnCameraMoveFinish);
            }
            else
            {
                CameraController.SnapCameraTo(worldPosition, zoomPercentage);
                OnCameraMoveFinish();
            }
        }

        /// <summary>
        /// Passed to MoveCameraTo and also called directly after a snap, so both paths end the
        /// action the same way.
        /// </summary>
        private void OnCameraMoveFinish()
        {
            Finish();
        }
    }

    [ActionCategory("FENVIBEX Common")]
    [Tooltip("Focus the camera at the average center point for all of the given world positions")]
    public class FocusCameraOnObjects : FocusCameraBase
    {
        [Tooltip("The objects to center around")]
        public FsmGameObject[] GameObjects;
        
        [Tooltip("The zoom level of the camera")]
        [RequiredField]
        [HasFloatSlider(0,1)]
        public FsmFloat ZoomPercentage = 1;

        /// <summary>
        /// Starts with one empty slot so the inspector shows a field to fill, and with a full zoom
        /// of 1.
        /// </summary>
        public override void Reset()
        {
            GameObjects = new FsmGameObject[1];
            ZoomPercentage = 1;
        }
        
        public override void OnEnter()
        {
            // When the array is empty or ZoomPercentage is unset, FocusCamera is not called, so
            // Finish is not reached from this method.
            if (GameObjects != null && GameObjects.Length > 0 && ZoomPercentage != null)
            {
                Vector3 averagePosition = Vector3.zero;
                int count = 0;
                for (int i = 0; i < GameObjects.Length; ++i)
                {
                    // Null slots and unassigned GameObjects are skipped and do not count toward
                    // the divisor. With objects at (0,0,0) and (4,2,0) plus one empty slot, the
                    // sum is (4,2,0), count is 2 and the camera targets (2,1,0).
                    if (GameObjects[i] != null && GameObjects[i].Value != null)
                    {
                        averagePosition += GameObjects[i].Value.transform.position;
                        count++;
                    }
                }

                // If every slot was empty, count stays 0, the division is skipped and the camera
                // does not move.
                if (count > 0)
                {
                    averagePosition /= count;
                    FocusCamera(averagePosition, ZoomPercentage.Value);
                }
            }
        }

        public override string ErrorCheck()
        {
            // Editor check only; at runtime, empty slots are filtered in OnEnter instead.
            if (GameObjects == null || GameObjects.Length == 0)
                return "At least 1 GameObject is required.";
            return base.ErrorCheck();
        }
    }

    [ActionCategory("FENVIBEX Common")]
    [Tooltip("Focus the camera at the average center point for all of the given world positions")]
    public class FocusCameraOnWorldPositions : FocusCameraBase
    {
        [Tooltip("The position to center around")]
        public FsmVector3[] Positions;
        
        [Tooltip("The zoom level of the camera")]
        [RequiredField]
        [HasFloatSlider(0,1)]
        public FsmFloat ZoomPercentage = 1;

        public override void Reset()
        {
            Positions = new FsmVector3[1];
            ZoomPercentage = 1;
        }

        public override void OnEnter()
        {
            if (Positions != null && Positions.Length > 0 && ZoomPercentage != null)
            {
                Vector3 averagePosition = Vector3.zero;
                int count = 0;
                for (int i = 0; i < Positions.Length; ++i)
                {
                    // Only null slots are filtered out. Any slot that is present contributes its
                    // Value to the average, even (0,0,0).
                    if (Positions[i] != null)
                    {
                        averagePosition += Positions[i].Value;
                        count++;
                    }
                }

                if (count > 0)
                {
                    averagePosition /= count;
                    FocusCamera(averagePosition, ZoomPercentage.Value);
                }
            }
        }

        public override string ErrorCheck()
        {
            if (Positions == null || Positions.Length == 0)
                return "At least 1 World Position is required.";
            return base.ErrorCheck();
        }
    }

    [ActionCategory("FENVIBEX Common")]
    public class GetFlag : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("The Bool variable to test.")]
        public FsmBool boolVariable;
        
        [Tooltip("Event to send if the Bool variable is True.")]
        public FsmEvent isTrue;
        
        [Tooltip("Event to send if the Bool variable is False.")]
        public FsmEvent isFalse;

        public override void Reset()
        {
            this.boolVariable = null;
            this.isTrue = null;
            this.isFalse = null;
        }

        public override void OnEnter()
        {
            // Sends exactly one of the two events, chosen by the variable's current value, then
            // finishes in the same call.
            base.Fsm.Event(this.boolVariable.Value ? this.isTrue : this.isFalse);
            base.Finish();
        }
    }
    
    [ActionCategory("FENVIBEX Common")]
    public class RandomEvent : HutongGames.PlayMaker.Actions.RandomEvent
    {
        public RandomEvent()
        {
        }
    }

    [ActionCategory("FENVIBEX Common")]
    public class RandomInt : HutongGames.PlayMaker.Actions.RandomInt
    {
        public RandomInt()
        {
        }
    }

    [ActionCategory("FENVIBEX Common")]
    public class RestartFSM : FsmStateAction
    {
        [RequiredField]
        public PlayMakerFSM FsmToRestart;
        
        public override void Reset()
        {
            FsmToRestart = null;
            base.Reset();
        }

        public override void OnEnter()
        {
            if (FsmToRestart != null && FsmToRestart.Fsm != null)
            {
                // An FSM that never started or has already finished is started fresh. One still
                // running is only sent START, so restarting it depends on how that FSM handles the
                // event.
                if (!FsmToRestart.Fsm.Started || FsmToRestart.Fsm.Finished)
                {
                    FsmToRestart.Fsm.Start();
                }
                else
                {
                    FsmToRestart.SendEvent("START");
                }
            }
            Finish();
        }

        public override string ErrorCheck()
        {
            if (FsmToRestart == null)
                return "FSM is required.";
            return base.ErrorCheck();
        }
    }
    
    [ActionCategory("FENVIBEX Common")]
    public class SendRandomEvent : HutongGames.PlayMaker.Actions.SendRandomEvent
    {
        public SendRandomEvent()
        {
        }
    }
    
    [ActionCategory("FENVIBEX Common")]
    public class SetFlag : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmBool boolVariable;
        
        [RequiredField]
        public FsmBool boolValue;

        public override void Reset()
        {
            this.boolVariable = null;
            // An existing boolValue survives Reset; only a missing one is replaced, with true as
            // the default.
            if (boolValue == null)
            {
                boolValue = new FsmBool();
                boolValue.Value = true;
            }
        }

        public override void OnEnter()
        {
            // Copies the value at entry time, so later changes to boolValue do not carry over.
            this.boolVariable.Value = boolValue.Value;
            base.Finish();
        }
    }

    [ActionCategory("FENVIBEX Common")]
    [Tooltip("Store the given key into the given string variable")]
    public class StoreKey : FsmStateAction
    {
        public LocalizationPacket Key;
        
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmString StoreResult;
        
        public override void Reset()
        {
            StoreResult = null;
        }

        public override void OnEnter()
        {
            if (StoreResult != null)
            {
                if (Key != null)
                {
                    // Stores the packet's Key string. Either missing field logs an error instead,
                    // and the action still finishes.
                    StoreResult.Value = Key.Key;
                }
                else
                {
                    DebugBehaviour.LogError("Key is required");
                }
            }
            else
            {
                DebugBehaviour.LogError("Result variable is required");
            }
            Finish();
        }
    }

    [ActionCategory("FENVIBEX Common")]
    public class WaitForFSM : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(PlayMakerFSM))]
        public FsmGameObject FsmToYieldOn;

        private PlayMakerFSM _fsm;
        
        /// <summary>
        /// Looks up the PlayMakerFSM once on entry; a missing target finishes at once.
        /// </summary>
        public override void OnEnter()
        {
            if (FsmToYieldOn == null)
            {
                Finish();
            }
            else
            {
                _fsm = FsmToYieldOn.GetComponent<PlayMakerFSM>();
            }
        }

        public override void OnUpdate()
        {
            // Polls each frame and finishes when the target or its component is gone, or when its
            // FSM reports Finished, so the state blocks until one of these happens.
            if (FsmToYieldOn == null || _fsm == null || _fsm.Fsm == null)
            {
                Finish();
            }
            else if (_fsm.Fsm.Finished)
            {
                Finish();
            } 
        }
        
    }
}
