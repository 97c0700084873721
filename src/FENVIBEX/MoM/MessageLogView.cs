/*
 * Unity view that shows one turn's logged messages from MasterMessageCache in an infinite list,
 * with a placeholder label when the turn has none. Show, Hide and the forward and backward buttons
 * track the selected turn, which Hide resets to -1.
 */
using UnityEngine;
using FENVIBEX.Common;
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
    public class MessageLogView : MonoBehaviour
    {
        [SerializeField]
        private InfiniteListPopulator _infiniteList;

        [SerializeField]
        private UILabel LabelNoMessages;
        [SerializeField]
        private UILabel LabelSelectedTurn;

        private List<MessageCacheTabView> _tabs;
        private int _selectedTurn = -1;
        private bool _isVisible = false;

        public bool IsVisible { get { return _isVisible; } }

        public void Show(int turn)
        {
            if (_infiniteList == null) { return; }

            // Clamping keeps paging within 1 to GameData.Round. On round 5 with turn 5 shown,
            // forward asks for 6, which clamps to 5; that matches the selected turn, so the call
            // returns without change.
            turn = Mathf.Clamp(turn, 1, GameData.Round);

            // Skipping an unchanged turn avoids reloading the list. Because Hide sets -1, the next
            // Show always reloads.
            if (turn == _selectedTurn) {
                return;
            }

            gameObject.SetActive(true);
            _isVisible = true;

            List<LogMessage> messages = MasterMessageCache.GetMessages(turn);
            bool messageCountZero = messages == null || messages.Count == 0;
            if (LabelNoMessages != null) { LabelNoMessages.gameObject.SetActive(messageCountZero); }
            _infiniteList.gameObject.SetActive(!messageCountZero);
            _selectedTurn = turn;

            if (LabelSelectedTurn != null) {
                LabelSelectedTurn.text = turn.ToString();
            }

            if (!messageCountZero) {
                _infiniteList.LoadMessages(messages);
            }
        }

        public void Hide()
        {
            _selectedTurn = -1;
            if (_infiniteList != null) {
                _infiniteList.Close();
            }
            gameObject.SetActive(false);
            _isVisible = false;
        }

        public void OnForwardButtonClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            Show(_selectedTurn + 1);
        }

        public void OnBackwardButtonClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            Show(_selectedTurn - 1);
        }
    }
}
