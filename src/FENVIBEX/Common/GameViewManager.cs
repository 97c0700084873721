/*
 * Singleton that turns clicks on the game menu button into a GameMenuClicked event, which other
 * code joins through static calls. RegisterGameMenuCallback and UnregisterGameMenuCallback forward
 * to the current instance and do nothing when none exists. The button handler is attached in
 * Initialize and detached in Shutdown. Both the button hook and callback registration remove
 * before adding, so a repeated call never doubles a handler.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class GameViewManager : SingletonBehaviour<GameViewManager>
    {
        public delegate void GameMenuClickedDelegate();
        event GameMenuClickedDelegate GameMenuClicked;

        [SerializeField]
        GameViewButton _buttonGameMenu;

        protected override void Initialize()
        {
            Register();
        }

        public static void RegisterGameMenuCallback(GameMenuClickedDelegate callback)
        {
            GameViewManager instance = s_instance as GameViewManager;
            if(instance != null)
            {
                instance.ImplRegisterGameMenuCallback(callback);
            }
        }

        public static void UnregisterGameMenuCallback(GameMenuClickedDelegate callback)
        {
            GameViewManager instance = s_instance as GameViewManager;
            if(instance != null)
            {
                instance.ImplUnregisterGameMenuCallback(callback);
            }
        }

        protected virtual void Register()
        {
            // Detaching first keeps a second Register from hooking the button twice.
            Unregister();
            if(_buttonGameMenu != null)
            {
                _buttonGameMenu.Clicked += OnGameMenuButtonClicked;
            }
        }

        protected virtual void Unregister()
        {
            if(_buttonGameMenu != null)
            {
                _buttonGameMenu.Clicked -= OnGameMenuButtonClicked;
            }
        }

        void ImplRegisterGameMenuCallback(GameMenuClickedDelegate callback)
        {
            // Removing first means a callback registered twice still fires once per click.
            ImplUnregisterGameMenuCallback(callback);
            if(callback != null)
            {
                GameMenuClicked += callback;
            }
        }

        void ImplUnregisterGameMenuCallback(GameMenuClickedDelegate callback)
        {
            if(callback != null)
            {
                GameMenuClicked -= callback;
            }
        }

        void OnGameMenuButtonClicked(GameViewButton button)
        {
            if(GameMenuClicked != null)
            {
                GameMenuClicked();
            }
        }

        protected override void Shutdown()
        {
            Unregister();
            base.Shutdown();
        }
    }
}
