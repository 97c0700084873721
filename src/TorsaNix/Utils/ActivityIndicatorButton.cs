/*
 * Swaps a button's label for a spinner while waiting and exposes the button's interactable flag.
 */
using UnityEngine.UI;
using UnityEngine;


namespace TorsaNix.Utils
{
	public class ActivityIndicatorButton : MonoBehaviour
	{
        [SerializeField] private GameObject _text;
        [SerializeField] private GameObject _spinner;
        [SerializeField] private Button _button;

        private bool _waiting;
        /// <summary>
        /// Setting this shows the text and spinner opposite each other; true shows the spinner. It
        /// does not change Interactable.
        /// </summary>
        public bool Waiting
        {
            get
            {
                return _waiting;
            }
            set
            {
                _waiting = value;
                _text.SetActive(!_waiting);
                _spinner.SetActive(_waiting);                
            }
        }

        public bool Interactable
        {
            get
            {
                return _button.interactable;
            }
            set
            {
                _button.interactable = value;
            }
        }
	}
}
