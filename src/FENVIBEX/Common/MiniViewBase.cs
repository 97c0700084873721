/*
 * Base for item views in a menu. The non-generic part raises ViewClicked with itself when
 * OnMiniViewButtonClicked is called. The generic part holds a model and reloads the view when that
 * model changes.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public abstract class MiniViewBase : MonoBehaviour
    {
        public delegate void ViewClickedDelegate(MiniViewBase miniView);
        public event ViewClickedDelegate ViewClicked;

        public void OnMiniViewButtonClicked()
        {
            if(ViewClicked != null)
            {
                ViewClicked(this);
            }
        }
    }

    public abstract class MiniViewBase<T> : MiniViewBase
    {
        protected T _model;

        public T Model
        {
            get
            {
                return _model;
            }
            set
            {
                // LoadModel runs on the first assignment, even of null, and whenever Equals
                // reports a different value; assigning an equal value does nothing.
                if(_model == null)
                {
                    _model = value;
                    LoadModel();
                }
                else if(!_model.Equals(value))
                {
                    _model = value;
                    LoadModel();
                }
            }
        }

        protected abstract void LoadModel();
    }
}
