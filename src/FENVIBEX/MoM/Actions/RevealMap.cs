/*
 * MapActionBase resolves a MoM_Map from MapGameObject and, when FocusCamera is on, moves the
 * camera to the map's position. It then calls PerformAction and finishes. RevealMap is a subclass
 * filed under the Obsolete category.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Obsolete")]
    public class RevealMap : MapActionBase
    {
        protected override void PerformAction()
        {
            if(_map == null)
            {
                return;
            }

        }
    }

    public abstract class MapActionBase : FsmStateAction
    {
        [CheckForComponent(typeof(MoM_Map))]
        public FsmGameObject MapGameObject;
        public FsmBool FocusCamera;
        
        protected MoM_Map _map = null;

        protected abstract void PerformAction();

        /// <summary>
        /// FocusCamera is set to true and the map variable is emptied only when those variables
        /// exist; the cached map is always cleared.
        /// </summary>
        public override void Reset()
        {
            if(FocusCamera != null)
            {
                FocusCamera.Value = true;
            }

            if(MapGameObject != null)
            {
                MapGameObject.Value = null;
            }
            
            _map = null;

            base.Reset();
        }

        public override void OnEnter()
        {
            // Without a map object the state finishes at once, so neither the camera move nor
            // PerformAction happens.
            if(MapGameObject == null || MapGameObject.Value == null)
            {
                Finish();
                return;
            }

            // Once filled, _map is reused on later entries even if MapGameObject points elsewhere;
            // only Reset clears it.
            if(_map == null)
            {
                _map = MapGameObject.GetComponent<MoM_Map>();
            }

            if(_map != null)
            {
                // The camera call is made before PerformAction.
                if(FocusCamera != null && FocusCamera.Value == true)
                {
                	FENVIBEX.Common.CameraController.MoveCameraTo(_map.transform.position);
                }
                PerformAction();
            }

            Finish();
        }
    }
}
